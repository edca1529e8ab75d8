/*
 * A WPF user control with no behaviour beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for DeviceIdentification.xaml
    /// </summary>
    public partial class DeviceIdentification : UserControl
    {
        public DeviceIdentification()
        {
            // Creates the elements declared in the markup; nothing in the control is usable before
            // this.
            InitializeComponent();
        }
    }
}
