using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
{
    /// <summary>
    /// Interaction logic for Functions.xaml
    /// </summary>
    public partial class Functions : UserControl
    {
        /// <summary>
        /// Loads Functions.xaml, whose root is named ThisControl so its own markup can reference
        /// itself.
        /// </summary>
        public Functions()
        {
            InitializeComponent();
        }
    }
}
