using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls
{
    /// <summary>
    /// A wizard slide with a step title, a text, two lines with value boxes and a set button.
    /// </summary>
    public partial class StandardWriteParamPopup : UserControl
    {
        public StandardWriteParamPopup()
        {
            InitializeComponent();
        }
    }
}
