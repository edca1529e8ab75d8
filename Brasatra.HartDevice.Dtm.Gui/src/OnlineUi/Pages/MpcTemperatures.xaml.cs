using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MpcTemperatures.xaml
    /// </summary>
    public partial class MpcTemperatures : UserControl
    {
        public MpcTemperatures()
        {
            InitializeComponent();
        }
    }
}
