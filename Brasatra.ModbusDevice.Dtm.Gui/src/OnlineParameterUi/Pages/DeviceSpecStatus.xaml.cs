/*
 * WPF user control code-behind; everything it displays is declared in its paired XAML file.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
{
    /// <summary>
    /// DeviceSpecStatus
    /// </summary>
    public partial class DeviceSpecStatus : UserControl
    {
        public DeviceSpecStatus()
        {
            InitializeComponent();
        }
    }
}
