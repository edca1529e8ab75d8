/*
 * Presents a one-slide confirmation wizard; pressing Execute writes true to Modbus coil 1016. The
 * write goes out inside an execute-function request named after the title and addressed with the
 * custom page's invoke id. The slide text binds to the translation key
 * "ClearUserWorkTime_Slide1_Line1", formed by joining the title with "_Slide1_Line1".
 */
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt.Communication.Modbus;
using Fdt;
using Fdt.Dtm;
using System.Windows;
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.PopupScenarios
{
    public class ClearUserWorkTimePopup : WizardScenarioModel
    {
        public ClearUserWorkTimePopup(WizardScenarios wizardScenarios)
        {
            // The same string names the translation key and the executed function, so both follow
            // any change here.
            Title = "ClearUserWorkTime";
            WizardScenarios = wizardScenarios;


            var slide1Content = new StandardPopup();
            slide1Content.TextLine1.SetBinding(
                TextBlock.TextProperty,
                GenerateTranslationBindingSource(slide1Content.TextLine1, slide1Content, Title + "_Slide1_Line1"));
            // The sole slide; Previous is hidden and disabled, so Execute is the only action.
            Slides.Add(new WizardSlide()
            {
                Slide = slide1Content,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = "Execute",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(Execute),
                PreviousBtn = new CommandHandler(() => wizardScenarios.GoToPrevious(), true)
            });

        }

        private void Execute(object arg)
        {
            var req = new FdtList<DtmRequestMessage>();

            // Invoke id is fetched at execution time from the wizard's popup view model.
            req.Add(new ExecuteFunctionRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId(), Title)
            {
                ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1016, true)
            });

            // Runs the single request and closes the popup in one call.
            WizardScenarios.ExecuteAndClose(req);
        }
    }
}
