using System.Collections.Generic;
using System.Windows;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.PopupScenarios
{
    /// <summary>
    /// Base of a wizard scenario: its slides, built by the derived class from a
    /// <see cref="WizardScenarios"/>, and the handling of the device's replies; its slides bind to
    /// its properties.
    /// </summary>
    public abstract class WizardScenarioModel : ViewModelElement
    {
        #region Properties

        /// <summary>
        /// The popup id; it also prefixes the text tokens of the slides.
        /// </summary>
        public string Title { get; set; }

        public WizardScenarios WizardScenarios { get; set; }

        public IList<WizardSlide> Slides { get; } = new List<WizardSlide>();

        #endregion

        #region Public methods

        /// <summary>
        /// Called with each command reply to the scenario's requests.
        /// </summary>
        public virtual void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
        }

        /// <summary>
        /// Called with each backup reply to the scenario's requests.
        /// </summary>
        public virtual void ExecutionBackupResponseAction(bool isReady, string message)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns a binding to the translation of <paramref name="resourceToken"/> for a text of
        /// <paramref name="targetObject"/> inside <paramref name="translationContextElement"/>.
        /// </summary>
        protected TranslationBindingSource GenerateTranslationBindingSource(DependencyObject targetObject, FrameworkElement translationContextElement, string resourceToken)
        {
            var binding = new TranslationBindingSource(WizardScenarios.WizardPopupViewModel, resourceToken);
            WizardScenarios.WizardPopupViewModel.AddTranslation(binding);
            return binding;
        }

        #endregion
    }
}
