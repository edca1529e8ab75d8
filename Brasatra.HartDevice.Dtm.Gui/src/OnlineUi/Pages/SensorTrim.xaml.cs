using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for SensorTrim.xaml
    /// </summary>
    public partial class SensorTrim : UserControl
    {
        public SensorTrim()
        {
            InitializeComponent();
        }
    }
}
