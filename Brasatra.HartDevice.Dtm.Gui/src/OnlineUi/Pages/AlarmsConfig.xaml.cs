using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for AlarmsConfig.xaml
    /// </summary>
    public partial class AlarmsConfig : UserControl
    {
        public AlarmsConfig()
        {
            InitializeComponent();
        }
    }
}
