/*
 * WPF user control code-behind whose constructor only loads the paired markup, defining no members
 * of its own.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.Controls.EventArchive
{
    /// <summary>
    /// Interaction logic for MeasurementArchiveWindow.xaml
    /// </summary>
    public partial class MeasurementArchiveWindow : UserControl
    {
        public MeasurementArchiveWindow()
        {
            this.InitializeComponent();
        }
    }
}
