/*
 * Lets the user edit six display preferences in a popup. The constructor copies the current values
 * from the shared Preferences into its own properties, so edits stay local until OK. Ok writes
 * them back to Preferences, puts the font sizes and two precisions into the resources of the user
 * interface's control, sends one SavePreferencesRequest through the owner, and closes. Close
 * removes each PopupControl in the popup list whose data context is this view model, so closing
 * without OK leaves Preferences untouched.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Edits the display <see cref="Preferences"/>. OK stores them, applies them to the user
    /// interface's control and asks the DTM to save them; both buttons close the popup.
    /// </summary>
    public class PreferencesViewModel : ViewModelElement
    {
        #region Fields

        private readonly DtmUiViewModel _owner;
        private readonly UserControl _uiControl;
        private readonly ObservableCollection<UserControl> _popupContent;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the view model of the popup <paramref name="title"/> (a text token) of the user
        /// interface <paramref name="owner"/>.
        /// </summary>
        public PreferencesViewModel(string title, DtmUiViewModel owner, UserControl uiControl, ObservableCollection<UserControl> popupContent)
        {
            _owner = owner;
            _uiControl = uiControl;
            _popupContent = popupContent;
            // The title is translated once here, so a later language change does not update it.
            Title = owner.TranslateToken(new ResourceToken(string.Empty, title));
            // Plain copies, not bindings: changing these properties does not touch Preferences
            // until Ok runs.
            ValuePrecision = Preferences.ValuePrecision;
            SignificantPrecision = Preferences.SignificantPrecision;
            SelectedPrecision = Preferences.SelectedPrecision;
            GaugePrecision = Preferences.GaugePrecision;
            FontTextSize = Preferences.FontTextSize;
            FontValueSize = Preferences.FontValueSize;
            // Both commands keep the default canExecute of true, so their buttons are never
            // disabled.
            OkCommand = new CommandHandler(Ok);
            CloseCommand = new CommandHandler(Close);
        }

        #endregion

        #region Properties

        public string Title { get; }

        public int ValuePrecision { get; set; }

        public int SignificantPrecision { get; set; }

        public int SelectedPrecision { get; set; }

        public int GaugePrecision { get; set; }

        public double FontTextSize { get; set; }

        public double FontValueSize { get; set; }

        public CommandHandler OkCommand { get; }

        public CommandHandler CloseCommand { get; }

        #endregion

        #region Private methods

        private void Ok()
        {
            Preferences.ValuePrecision = ValuePrecision;
            Preferences.SignificantPrecision = SignificantPrecision;
            Preferences.SelectedPrecision = SelectedPrecision;
            Preferences.GaugePrecision = GaugePrecision;
            Preferences.FontTextSize = FontTextSize;
            Preferences.FontValueSize = FontValueSize;

            // A null control is allowed; then only Preferences and the save request get the new
            // values, not the shown fonts.
            if (_uiControl != null)
            {
                // The same resources the user interfaces set when their control loads.
                if (FontTextSize >= 16d)
                {
                    // The header size follows the text size only from 16 up; a text size of 14
                    // leaves FontHeaderTextSize at its current value.
                    _uiControl.Resources["FontHeaderTextSize"] = FontTextSize;
                }
                _uiControl.Resources["FontTextSize"] = FontTextSize;
                _uiControl.Resources["FontValueSize"] = FontValueSize;
                // ValuePrecision and SignificantPrecision get no resource here; they reach only
                // Preferences and the save request.
                _uiControl.Resources["GaugePrecision"] = GaugePrecision;
                _uiControl.Resources["SelectedPrecisionResource"] = SelectedPrecision;
            }

            // Layout and Language are not edited in this popup; the request takes them from
            // Preferences as they stand, so a save carries them along unchanged.
            _owner.SendRequestMessages(new FdtList<DtmRequestMessage>
            {
                new SavePreferencesRequest(_owner.InvokeId)
                {
                    ValuePrecision = ValuePrecision,
                    SignificantPrecision = SignificantPrecision,
                    SelectedPrecision = SelectedPrecision,
                    GaugePrecision = GaugePrecision,
                    Layout = Preferences.Layout,
                    Language = Preferences.Language,
                    FontTextSize = FontTextSize,
                    FontValueSize = FontValueSize
                }
            });
            // Close runs only after the send returns; if sending throws, the popup stays open.
            Close();
        }

        private void Close()
        {
            // Passing this view model removes only this popup's controls and leaves other popups
            // in the shared list open.
            PopupControl.Close(_popupContent, this);
        }

        #endregion
    }
}
