using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptRestore.xaml
    /// </summary>
    public partial class MptRestore : UserControl
    {
        public MptRestore()
        {
            InitializeComponent();
        }
    }
}
