using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls
{
    /// <summary>
    /// A wizard slide with two lines of text.
    /// </summary>
    public partial class StandardPopup : UserControl
    {
        public StandardPopup()
        {
            InitializeComponent();
        }
    }
}
