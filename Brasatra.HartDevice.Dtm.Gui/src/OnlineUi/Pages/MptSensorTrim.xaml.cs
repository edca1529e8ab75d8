using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptSensorTrim.xaml
    /// </summary>
    public partial class MptSensorTrim : UserControl
    {
        public MptSensorTrim()
        {
            InitializeComponent();
        }
    }
}
