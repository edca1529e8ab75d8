/*
 * A WPF user control whose layout comes wholly from its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for BasicSettings.xaml
    /// </summary>
    public partial class BasicSettings : UserControl
    {
        public BasicSettings()
        {
            // Loads the markup; child elements are usable only after this call.
            InitializeComponent();
        }
    }
}
