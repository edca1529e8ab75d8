namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Popup editing the display preferences.
    /// </summary>
    public partial class PreferencesPopup : PopupControl
    {
        public PreferencesPopup()
        {
            InitializeComponent();
        }
    }
}
