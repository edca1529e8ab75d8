/*
 * Builds a one-slide wizard whose Execute button sends one function request carrying a Modbus
 * write-single-coil request, coil 1019 set to true, then hands it to the wizard and closes. The
 * slide text is bound to the translation found under Title plus "_Slide1_Line1".
 */
using System.Windows;
using System.Windows.Controls;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;

namespace Brasatra.ModbusDevice.Dtm.Gui.PopupScenarios
{
    public class SetFactoryParametersPopup : WizardScenarioModel
    {
        public SetFactoryParametersPopup(WizardScenarios wizardScenarios)
        {
            // Title is reused as the translation key prefix and as the function name in the
            // request, so renaming it changes both.
            Title = "SetFactoryParameters";
            WizardScenarios = wizardScenarios;
            var slide1Content =

                new StandardPopup();
            slide1Content.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slide1Content.TextLine1, slide1Content, Title + "_Slide1_Line1"));
            // Only one slide exists, so Previous is hidden and disabled; Next runs Execute.
            Slides.Add(new WizardSlide { Slide = slide1Content, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true, NextBtnContent = "Execute", PreviousBtnVisible = Visibility.Hidden, PreviousBtnEnabled = false, NextBtn = new CommandHandler<object>(Execute), PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });
           
        }

        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();

            // The request carries the wizard page's invoke id.
            list.Add(new ExecuteFunctionRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId(), Title)
            {
                ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1019, true)
            });

            WizardScenarios.ExecuteAndClose(list);
        }
    }
}
