/*
 * Builds a one-page wizard popup whose single text line is bound to a translated resource token
 * derived from the title. Its Next button, labelled Execute, sends one function request that wraps
 * a Modbus single-coil write of true to coil 1019, then closes the wizard.
 */
using System.Windows;
using System.Windows.Controls;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.PopupScenarios
{
    public class SetFactoryParametersPopup : WizardScenarioModel
    {
        public SetFactoryParametersPopup(WizardScenarios wizardScenarios)
        {
            this.Title = "SetFactoryParameters";
            this.WizardScenarios = wizardScenarios;


            // Create the first page
            var slide1 = new StandardPopup();
            // The token is Title plus "_Slide1_Line1", so here it is
            // "SetFactoryParameters_Slide1_Line1".
            TranslationBindingSource translationBinding = GenerateTranslationBindingSource(
                targetObject: slide1.TextLine1,
                translationContextElement: slide1,
                resourceToken: this.Title + "_Slide1_Line1");

                slide1.TextLine1.SetBinding(TextBlock.TextProperty, translationBinding);

            // Only one slide exists, so Previous is hidden and disabled, and Next runs Execute
            // instead of moving to another page.
            this.Slides.Add(new WizardSlide
            {
                Slide = slide1,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = "Execute",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(Execute),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });          

        }

        private void Execute(object arg)
        {
            var messages = new FdtList<DtmRequestMessage>();

            // Title also serves as the function name here, so renaming it changes both the request
            // and the translation token.
            messages.Add(new ExecuteFunctionRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId(), this.Title)
            {
                ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1019, true), 
            });

            this.WizardScenarios.ExecuteAndClose(messages);
        }
       
    }
}
