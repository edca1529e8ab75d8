/*
 * WPF user control code-behind whose constructor only builds the visual tree declared in its XAML
 * markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.Pages
{
    public partial class BinaryOutput : UserControl
    {
        public BinaryOutput()
        {
            this.InitializeComponent();
        }
    }
}
