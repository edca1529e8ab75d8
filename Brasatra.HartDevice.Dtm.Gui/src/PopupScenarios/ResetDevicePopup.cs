/*
 * Shows a two-slide confirmation wizard that, once confirmed, sends one device reset command and
 * closes. The first slide introduces the action and hides Previous. On the second slide, Next is
 * relabelled Execute and bound to Execute instead of GoToNext, so pressing it is the point at
 * which the request is built and sent. The class keeps no state of its own apart from its title
 * and slides.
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
    public class ResetDevicePopup : WizardScenarioModel
    {
        public ResetDevicePopup(WizardScenarios wizardScenarios)
        {
            Title = "ResetDevice";

            WizardScenarios = wizardScenarios;

            StandardPopup slide1= new StandardPopup();
            slide1.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide1.TextLine1, slide1, "ResetDevice_Slide1_Line1"));
            slide1.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide1.TextLine1, slide1, "PressNextToStart"));


            // Previous is hidden and disabled on the first slide, but it is still given a command
            // like every other slide.
            Slides.Add(
                new WizardSlide
                {
                    Slide = slide1,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Hidden,
                    PreviousBtnEnabled = false,
                    NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );

            StandardPopup slide2 = new StandardPopup();
            slide2.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide2.TextLine1, slide2, "ResetDevice_Slide2"));

            // On this slide Next is relabelled Execute and sends the command instead of moving on.
            Slides.Add(
                new WizardSlide
                {
                    Slide = slide2,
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
        /// Builds one ExecuteCommandRequest. The collection initializer on ParameterIds adds one
        /// entry to the existing collection rather than replacing it. ActionTokenName reuses Title
        /// ("ResetDevice"), and ExecuteAndClose sends the request and closes the wizard in a single
        /// step.
        /// </summary>
        void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();
            requestList.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId()) { ParameterIds = { "" }, CommandId = (byte)CommandNumbers.Reset, ActionTokenName = Title });

            WizardScenarios.ExecuteAndClose(requestList);
        }
    }
}
