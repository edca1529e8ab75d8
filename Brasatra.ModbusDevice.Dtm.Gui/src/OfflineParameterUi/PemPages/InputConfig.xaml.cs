/*
 * A WPF user control whose whole layout comes from its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for InputConfig.xaml
    /// </summary>
    public partial class InputConfig : UserControl
    {
        public InputConfig()
        {
            // Loads the markup; named child elements are available only after this call.
            InitializeComponent();
        }
    }
}
