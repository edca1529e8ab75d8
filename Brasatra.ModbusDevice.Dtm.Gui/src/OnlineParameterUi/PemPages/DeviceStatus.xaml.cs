/*
 * WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;



namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for DeviceStatus.xaml
    /// </summary>
    public partial class DeviceStatus : UserControl
    {
        public DeviceStatus()
        {
            // Any code added to this constructor that touches named elements belongs after this
            // call.
            InitializeComponent();
        }
    }
}
