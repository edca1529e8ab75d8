/*
 * A WPF user control whose content is defined entirely by its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for AnalogOutput.xaml
    /// </summary>
    public partial class AnalogOutput : UserControl
    {
        public AnalogOutput()
        {
            // Builds the control from that markup, so its named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
