using System.ComponentModel;
using System.Windows.Data;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.SharedLib.Dtm.PopupScenarios
{
    /// <summary>
    /// A binding to the translated text of a token; the text follows the language of the popup
    /// (<see cref="WizardPopupViewModel.ReloadValuesAfterCultureChanged"/>).
    /// </summary>
    public class TranslationBindingSource : Binding
    {
        #region Nested Types

        /// <summary>
        /// The source object of the binding.
        /// </summary>
        public class TranslatedText : INotifyPropertyChanged
        {
            private string _text;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Text
            {
                get { return _text; }
                set
                {
                    _text = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
                }
            }
        }

        #endregion

        #region Fields

        private readonly WizardPopupViewModel _popupViewModel;
        private readonly string _resourceToken;
        private readonly TranslatedText _text = new TranslatedText();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the binding to the text of <paramref name="resourceToken"/> as the popup
        /// translates it.
        /// </summary>
        public TranslationBindingSource(WizardPopupViewModel popupViewModel, string resourceToken)
            : base(nameof(TranslatedText.Text))
        {
            _popupViewModel = popupViewModel;
            _resourceToken = resourceToken;
            Source = _text;
            Mode = BindingMode.OneWay;
            Translate();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Translates the token again.
        /// </summary>
        public void Translate()
        {
            _text.Text = _popupViewModel.TranslateToken(new ResourceToken(string.Empty, _resourceToken));
        }

        #endregion
    }
}
