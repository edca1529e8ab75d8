using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls
{
    /// <summary>
    /// A wizard slide with a text and a two-column table of up to four result lines.
    /// </summary>
    public partial class ResultTablePopup : UserControl
    {
        public ResultTablePopup()
        {
            InitializeComponent();
        }
    }
}
