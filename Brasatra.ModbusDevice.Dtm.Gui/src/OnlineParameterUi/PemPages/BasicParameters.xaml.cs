/*
 * A WPF user control with no code beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for BasicParameters.xaml
    /// </summary>
    public partial class BasicParameters : UserControl
    {
        public BasicParameters()
        {
            // Builds the control's content from the markup; named elements exist only afterwards.
            InitializeComponent();
        }
    }
}
