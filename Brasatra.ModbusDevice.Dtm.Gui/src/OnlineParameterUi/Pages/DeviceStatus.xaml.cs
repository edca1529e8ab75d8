/*
 * WPF user control code-behind whose only work is building the visual tree from its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
{
    /// <summary>
    /// DeviceStatus
    /// </summary>
    public partial class DeviceStatus : UserControl
    {
        public DeviceStatus()
        {
            InitializeComponent();
        }
    }
}
