/*
 * Shows a two-slide confirmation wizard that sends one set-PV-zero command to the device and
 * closes. The first slide shows a description and the press-next prompt, with Previous hidden. On
 * the second slide, Next is relabelled Execute and bound to Execute instead of GoToNext, so the
 * request is built only when that button is pressed. ExecuteAndClose both sends and closes.
 */
using System.Windows;
using System.Windows.Controls;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartUniversal.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class SetPvZeroPopup : WizardScenarioModel
    {
        public SetPvZeroPopup(WizardScenarios wizardScenarios)
        {
            Title = "SetPvZero";

            WizardScenarios = wizardScenarios;

            StandardPopup slide = new StandardPopup();
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "SetPvZero_Slide1_Line1"));
            slide.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "PressNextToStart"));


            // Previous is hidden and disabled here, but it is still given a command so that every
            // slide sets both buttons.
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
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "SetPvZero_Slide2"));

            // The confirmation slide: Previous can return to the description, and Execute sends
            // the command.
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
        /// Builds one ExecuteCommandRequest using the SetPvZero command. The ParameterIds
        /// initializer appends one entry to the existing collection, and ActionTokenName reuses
        /// Title ("SetPvZero"). ExecuteAndClose sends the request and closes the wizard, so this
        /// popup handles no reply.
        /// </summary>
        void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();

            requestList.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId()) { ParameterIds = { "" }, CommandId = (byte)CommandNumbers.SetPvZero, ActionTokenName = Title });

            WizardScenarios.ExecuteAndClose(requestList);
        }
    }
}
