using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    /// <summary>
    /// Base of the HART wizard scenarios that take one value from the user: the value as text in
    /// the culture of the user interface (cleared when the culture changes, since it may then parse
    /// differently), the slides and the translation of tokens.
    /// </summary>
    public abstract class HartWizardScenarioModel : WizardScenarioModel
    {
        #region Fields

        private string _paramValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the scenario <paramref name="title"/>.
        /// </summary>
        /// <param name="wizardScenarios">The wizard scenarios.</param>
        /// <param name="title">The popup id, which also prefixes the text tokens.</param>
        protected HartWizardScenarioModel(WizardScenarios wizardScenarios, string title)
        {
            Title = title;
            WizardScenarios = wizardScenarios;
            var dtmVM = wizardScenarios.GetDtmUiViewModel();
            CultureInfo = dtmVM.CurrentCulture;
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                CultureInfo = dtmVM.CurrentCulture;
                wizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// The value the user entered.
        /// </summary>
        public string ParamValue
        {
            get { return _paramValue; }
            set
            {
                SetProperty(ref _paramValue, value, "ParamValue");
                OnParamValueChanged();
            }
        }

        /// <summary>
        /// The culture of the user interface, which the entered value is parsed in.
        /// </summary>
        protected CultureInfo CultureInfo { get; private set; }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called after <see cref="ParamValue"/> changed.
        /// </summary>
        protected virtual void OnParamValueChanged()
        {
        }

        /// <summary>
        /// A binding of a text box to <see cref="ParamValue"/>.
        /// </summary>
        protected Binding ParamValueBinding()
        {
            return new Binding("ParamValue") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        /// <summary>
        /// Adds a slide; Previous is shown on every slide but the first.
        /// </summary>
        protected void AddSlide(UserControl slide, CommandHandler<object> next, string nextContent)
        {
            Slides.Add(new WizardSlide
            {
                Slide = slide,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = nextContent,
                PreviousBtnVisible = Slides.Count == 0 ? Visibility.Hidden : Visibility.Visible,
                PreviousBtnEnabled = Slides.Count > 0,
                NextBtn = next,
                PreviousBtn = new CommandHandler(WizardScenarios.GoToPrevious, true)
            });
        }

        /// <summary>
        /// Translates a token in the culture of the user interface.
        /// </summary>
        protected string Translate(string token)
        {
            return WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", token));
        }

        #endregion
    }
}
