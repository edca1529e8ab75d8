/*
 * Code-behind of the device status view: its constructor only loads the XAML markup, with no logic
 * of its own.
 */
using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for DeviceSpecStatus.xaml
    /// </summary>
    public partial class DeviceSpecStatus : UserControl
    {
        public DeviceSpecStatus()
        {
            InitializeComponent();
        }
    }
}
