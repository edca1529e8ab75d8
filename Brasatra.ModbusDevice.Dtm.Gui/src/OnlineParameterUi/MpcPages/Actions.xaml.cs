using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for Actions.xaml
    /// </summary>
    public partial class Actions : UserControl
    {
        public Actions()
        {
            InitializeComponent();
        }
    }
}
