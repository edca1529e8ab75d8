/*
 * WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for DeviceSpecStatus.xaml
    /// </summary>
    public partial class DeviceSpecStatus : UserControl
    {
        public DeviceSpecStatus()
        {
            // Parses the markup and connects its named elements and handlers.
            InitializeComponent();
        }
    }
}
