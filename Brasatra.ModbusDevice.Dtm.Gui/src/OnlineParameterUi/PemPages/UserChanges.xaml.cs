/*
 * A WPF user control with no behaviour beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for UserChanges.xaml
    /// </summary>
    public partial class UserChanges : UserControl
    {
        public UserChanges()
        {
            // Loads the markup; named child elements are available only after this call.
            InitializeComponent();
        }
    }
}
