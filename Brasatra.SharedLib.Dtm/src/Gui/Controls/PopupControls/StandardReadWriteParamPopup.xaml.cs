using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls
{
    /// <summary>
    /// A wizard slide with two parameter lines (text, value box, unit) and a set button.
    /// </summary>
    public partial class StandardReadWriteParamPopup : UserControl
    {
        public StandardReadWriteParamPopup()
        {
            InitializeComponent();
        }
    }
}
