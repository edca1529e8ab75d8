using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for SilProofTest.xaml
    /// </summary>
    public partial class SilProofTest : UserControl
    {
        public SilProofTest()
        {
            InitializeComponent();
        }
    }
}
