using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptAlarmConfig.xaml
    /// </summary>
    public partial class MptAlarmConfig : UserControl
    {
        public MptAlarmConfig()
        {
            InitializeComponent();
        }
    }
}
