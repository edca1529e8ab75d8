using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Dial of the dashboards; its template and values come from the page that shows it.
    /// </summary>
    public class Gauge : Control
    {
    }
}
