/*
 * XAML dialog code-behind; its button click accepts the dialog.
 */
namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    using System.Windows;
 
    public partial class SensorUserDialog
    {
        public SensorUserDialog()
        {
            InitializeComponent();
        }

        private void InstructionButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting this closes a modal dialog, ending ShowDialog with true.
            this.DialogResult = true;
        }
    }
}
