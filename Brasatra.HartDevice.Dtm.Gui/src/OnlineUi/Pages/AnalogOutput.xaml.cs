using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for AnalogOutput.xaml
    /// </summary>
    public partial class AnalogOutput : UserControl
    {
        public AnalogOutput()
        {
            InitializeComponent();
        }
    }
}
