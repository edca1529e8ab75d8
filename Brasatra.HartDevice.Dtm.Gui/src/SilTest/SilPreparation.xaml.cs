using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.SilTest
{
    /// <summary>
    /// Interaction logic for SilPreparation.xaml
    /// </summary>
    public partial class SilPreparation : UserControl
    {
        public SilPreparation()
        {
            InitializeComponent();
        }
    }
}
