using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for Parameters.xaml
    /// </summary>
    public partial class Parameters : UserControl
    {
        public Parameters()
        {
            InitializeComponent();
        }
    }
}
