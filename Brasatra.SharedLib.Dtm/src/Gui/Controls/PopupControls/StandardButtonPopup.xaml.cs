using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls
{
    /// <summary>
    /// A wizard slide with a text, a value box with its unit, and a button.
    /// </summary>
    public partial class StandardButtonPopup : UserControl
    {
        public StandardButtonPopup()
        {
            InitializeComponent();
        }
    }
}
