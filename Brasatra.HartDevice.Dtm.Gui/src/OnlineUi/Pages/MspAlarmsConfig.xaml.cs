using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MspAlarmsConfig.xaml
    /// </summary>
    public partial class MspAlarmsConfig : UserControl
    {
        public MspAlarmsConfig()
        {
            InitializeComponent();
        }
    }
}
