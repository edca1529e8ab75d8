using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptTemperatures.xaml
    /// </summary>
    public partial class MptTemperatures : UserControl
    {
        public MptTemperatures()
        {
            InitializeComponent();
        }
    }
}
