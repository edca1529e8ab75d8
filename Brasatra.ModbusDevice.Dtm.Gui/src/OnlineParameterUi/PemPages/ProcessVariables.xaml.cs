/*
 * A WPF user control whose content is defined entirely by its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for ProcessVariables.xaml
    /// </summary>
    public partial class ProcessVariables : UserControl
    {
        public ProcessVariables()
        {
            // Builds the elements declared in the markup, so they exist only after this call.
            InitializeComponent();
        }
    }
}
