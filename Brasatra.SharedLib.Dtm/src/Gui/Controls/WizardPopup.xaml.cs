namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Popup showing the slides of a wizard scenario with its previous, next and close buttons.
    /// </summary>
    public partial class WizardPopup : PopupControl
    {
        public WizardPopup()
        {
            InitializeComponent();
        }
    }
}
