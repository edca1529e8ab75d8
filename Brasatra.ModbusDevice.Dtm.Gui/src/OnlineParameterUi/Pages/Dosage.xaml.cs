using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
{
    /// <summary>
    /// Interaction logic for Dosage.xaml
    /// </summary>
    public partial class Dosage : UserControl
    {
        /// <summary>
        /// Loads Dosage.xaml, whose root is named ThisControl so its own markup can reference
        /// itself.
        /// </summary>
        public Dosage()
        {
            InitializeComponent();
        }
    }
}
