using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for Lcd.xaml
    /// </summary>
    public partial class Lcd : UserControl
    {
        public Lcd()
        {
            InitializeComponent();
        }
    }
}
