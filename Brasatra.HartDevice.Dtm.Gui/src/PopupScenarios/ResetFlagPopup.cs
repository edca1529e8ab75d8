/*
 * Shows a two-slide confirmation wizard that sends one reset-flag command and closes. The first
 * slide carries only the press-next prompt. The second slide's text key is built from Title, and
 * its Next button, relabelled Execute, is the only control that sends anything. No reply handling
 * is done here, because ExecuteAndClose closes the wizard right after sending.
 */
using System.Windows;
using System.Windows.Controls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class ResetFlagPopup : WizardScenarioModel
    {
        public ResetFlagPopup(WizardScenarios wizardScenarios)
        {
            Title = "ResetFlag";

            WizardScenarios = wizardScenarios;

            StandardPopup slide = new StandardPopup();
            // Unlike the other popups, this first slide has only the generic press-next prompt and
            // no description line of its own.
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "PressNextToStart"));


            Slides.Add(
                new WizardSlide
                {
                    Slide = slide,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Hidden,
                    PreviousBtnEnabled = false,
                    NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );

            slide = new StandardPopup();
            // The key is built from Title: "ResetFlag" + "_Slide2" gives "ResetFlag_Slide2", so
            // renaming Title changes which translation is looked up.
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, Title + "_Slide2"));

            Slides.Add(
                new WizardSlide
                {
                    Slide = slide,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    NextBtnContent = "Execute",
                    PreviousBtnVisible = Visibility.Visible,
                    PreviousBtnEnabled = true,
                    NextBtn = new CommandHandler<object>(Execute),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );
        }

        /// <summary>
        /// Sends a single ExecuteCommandRequest using the ResetFlagPassive command. ParameterIds
        /// gets one appended entry, and Title is reused as ActionTokenName. The wizard then closes.
        /// </summary>
        void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();
            requestList.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId()) { ParameterIds = { "" }, CommandId = (byte)CommandNumbers.ResetFlagPassive, ActionTokenName = Title });

            WizardScenarios.ExecuteAndClose(requestList);
        }
    }
}
