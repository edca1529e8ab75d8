using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for UserChanges.xaml
    /// </summary>
    public partial class UserChanges : UserControl
    {
        public UserChanges()
        {
            InitializeComponent();
        }
    }
}
