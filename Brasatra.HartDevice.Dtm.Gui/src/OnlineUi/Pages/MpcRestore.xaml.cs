using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MpcRestore.xaml
    /// </summary>
    public partial class MpcRestore : UserControl
    {
        public MpcRestore()
        {
            InitializeComponent();
        }
    }
}
