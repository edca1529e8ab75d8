/*
 * WPF user control code-behind whose only work is loading its paired markup when constructed.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.Controls.EventArchive
{
    /// <summary>
    /// Interaction logic for EventArchiveWindow.xaml
    /// </summary>
    public partial class EventArchiveWindow : UserControl
    {
        public EventArchiveWindow()
        {
            InitializeComponent();
        }
    }
}
