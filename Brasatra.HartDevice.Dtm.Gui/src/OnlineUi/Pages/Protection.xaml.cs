using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for Protection.xaml
    /// </summary>
    public partial class Protection : UserControl
    {
        public Protection()
        {
            InitializeComponent();
        }
    }
}
