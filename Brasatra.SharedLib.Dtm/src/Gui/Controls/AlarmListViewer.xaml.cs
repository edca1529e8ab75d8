using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Shows an <see cref="AlarmListViewerViewModel"/>.
    /// </summary>
    public partial class AlarmListViewer : UserControl
    {
        public AlarmListViewer()
        {
            InitializeComponent();
        }
    }
}
