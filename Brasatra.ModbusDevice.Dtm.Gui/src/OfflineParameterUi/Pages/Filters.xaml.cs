/*
 * WPF user control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.Pages
{
    public partial class Filters : UserControl
    {
        public Filters()
        {
            this.InitializeComponent();
        }
    }
}
