using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for Limits.xaml
    /// </summary>
    public partial class Limits : UserControl
    {
        public Limits()
        {
            InitializeComponent();
        }
    }
}
