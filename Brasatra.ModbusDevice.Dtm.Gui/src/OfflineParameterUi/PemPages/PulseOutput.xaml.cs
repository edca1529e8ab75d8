/*
 * A WPF user control that only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for PulseOutput.xaml
    /// </summary>
    public partial class PulseOutput : UserControl
    {
        public PulseOutput()
        {
            // Builds the declared elements; without this call the control would stay empty.
            InitializeComponent();
        }
    }
}
