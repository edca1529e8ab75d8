using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for AnalogInput.xaml
    /// </summary>
    public partial class AnalogInput : UserControl
    {
        public AnalogInput()
        {
            InitializeComponent();
        }
    }
}
