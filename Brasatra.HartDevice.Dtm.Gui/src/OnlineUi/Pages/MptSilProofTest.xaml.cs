using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptSilProofTest.xaml
    /// </summary>
    public partial class MptSilProofTest : UserControl
    {
        public MptSilProofTest()
        {
            InitializeComponent();
        }
    }
}
