using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for AlarmList.xaml
    /// </summary>
    public partial class AlarmList : UserControl
    {
        public AlarmList()
        {
            InitializeComponent();
        }
    }
}
