using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MpcOthers.xaml
    /// </summary>
    public partial class MpcOthers : UserControl
    {
        public MpcOthers()
        {
            InitializeComponent();
        }
    }
}
