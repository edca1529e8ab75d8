/*
 * A WPF user control that only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for Diagnostics.xaml
    /// </summary>
    public partial class Diagnostics : UserControl
    {
        public Diagnostics()
        {
            // Creates the declared elements; without this call the control would show nothing.
            InitializeComponent();
        }
    }
}
