using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for Modbus.xaml
    /// </summary>
    public partial class Modbus : UserControl
    {
        public Modbus()
        {
            InitializeComponent();
        }
    }
}
