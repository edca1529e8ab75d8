using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using SydaRio.DtmManager.Globalization;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.PopupScenarios
{
    /// <summary>
    /// What a wizard scenario can do with its popup: move between slides and send its requests to
    /// the DTM.
    /// </summary>
    public class WizardScenarios
    {
        #region Constructors

        /// <summary>
        /// Creates the services of the popup <paramref name="wizardPopupViewModel"/>.
        /// </summary>
        public WizardScenarios(WizardPopupViewModel wizardPopupViewModel)
        {
            WizardPopupViewModel = wizardPopupViewModel;
        }

        #endregion

        #region Properties

        public WizardPopupViewModel WizardPopupViewModel { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the previous slide.
        /// </summary>
        public void GoToPrevious()
        {
            WizardPopupViewModel.ShowSlide(WizardPopupViewModel.SlideIndex - 1);
        }

        /// <summary>
        /// Shows the next slide.
        /// </summary>
        public void GoToNext(object parameter)
        {
            WizardPopupViewModel.ShowSlide(WizardPopupViewModel.SlideIndex + 1);
        }

        /// <summary>
        /// Sends the requests; the replies go to the scenario.
        /// </summary>
        public void Execute(FdtList<DtmRequestMessage> requests)
        {
            WizardPopupViewModel.Owner.SendRequestMessages(requests);
        }

        /// <summary>
        /// Sends the requests and closes the popup.
        /// </summary>
        public void ExecuteAndClose(FdtList<DtmRequestMessage> requests)
        {
            Execute(requests);
            WizardPopupViewModel.Close();
        }

        /// <summary>
        /// The user interface that opened the popup.
        /// </summary>
        public DtmUiViewModel GetDtmUiViewModel()
        {
            return WizardPopupViewModel.Owner;
        }

        /// <summary>
        /// A two-way binding to the value of the popup's first parameter.
        /// </summary>
        public Binding GetBindingOnlineParameter1Value()
        {
            return new Binding("Value") { Source = WizardPopupViewModel.Param1, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        /// <summary>
        /// The translated unit of the popup's first parameter.
        /// </summary>
        public string GetOnlineParameter1Unit()
        {
            return TranslateUnit(WizardPopupViewModel.Param1);
        }

        /// <summary>
        /// The translated unit of the popup's second parameter.
        /// </summary>
        public string GetOnlineParameter2Unit()
        {
            return TranslateUnit(WizardPopupViewModel.Param2);
        }

        /// <summary>
        /// True if <paramref name="value"/> is a number in <paramref name="culture"/>.
        /// </summary>
        public bool FloatValidation(string value, CultureInfo culture)
        {
            return double.TryParse(value, NumberStyles.Float, culture, out _);
        }

        /// <summary>
        /// True if <paramref name="code"/> is a non-empty hexadecimal code.
        /// </summary>
        public bool SecureCodeValidation(string code, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(code) && int.TryParse(code, NumberStyles.HexNumber, culture, out _);
        }

        /// <summary>
        /// Returns <paramref name="value"/> if it holds only hexadecimal digits, else
        /// <paramref name="previousValue"/>.
        /// </summary>
        public string ReturnValidatedCode(string value, string previousValue)
        {
            return value != null && value.All(Uri.IsHexDigit) ? value : previousValue;
        }

        /// <summary>
        /// Lets only hexadecimal digits into a text box.
        /// </summary>
        public void HexPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(Uri.IsHexDigit);
        }

        #endregion

        #region Private methods

        private string TranslateUnit(TextBoxControlViewModel parameter)
        {
            return parameter?.Unit == null ? string.Empty : WizardPopupViewModel.TranslateToken(parameter.Unit);
        }

        #endregion
    }
}
