using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brasatra.SharedLib.Dtm.PopupScenarios
{
    /// <summary>
    /// One slide of a wizard scenario: its content and the state of the previous and next
    /// buttons.
    /// </summary>
    public class WizardSlide
    {
        public UserControl Slide { get; set; }

        /// <summary>
        /// The text token of the popup title while the slide is shown; the popup's own when null.
        /// </summary>
        public string PopupTitleToken { get; set; }

        public Visibility NextBtnVisible { get; set; }

        public Visibility PreviousBtnVisible { get; set; }

        public bool NextBtnEnabled { get; set; }

        public bool PreviousBtnEnabled { get; set; }

        /// <summary>
        /// The text token of the next button, e.g. "Execute".
        /// </summary>
        public string NextBtnContent { get; set; }

        public ICommand NextBtn { get; set; }

        public ICommand PreviousBtn { get; set; }
    }
}
