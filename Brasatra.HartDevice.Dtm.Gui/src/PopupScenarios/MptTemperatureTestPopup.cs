/*
 * Runs a three-slide wizard that checks four temperature values read from a device against a
 * reference temperature the user types in. When the second slide loads, it asks for a device
 * backup. Once the backup is ready, it sends command 40 with the value 4, and a successful reply
 * unlocks the input box and the Set button. Set sends command 3, and ExecutionResponseAction
 * compares the four floats in the reply with the reference. Leaving through Done, or through the
 * close button once a write has been queued, clears the fixed current, restores the backup and,
 * from the result slide, reports the test status.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using Brasatra.HartUniversal.Dtm;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class MptTemperatureTestPopup : WizardScenarioModel
    {
        /// <summary>
        /// Reference temperature as typed, parsed with cultureInfo; it is never sent to the device
        /// and is only compared with the readings.
        /// </summary>
        private string _paramValue;
        private StandardWriteParamPopup slideRead1Value;
        private ResultTablePopup slideResult;
        /// <summary>
        /// Always four entries; indices 0 to 3 feed result rows 1 to 4, whose labels use the _T_PV,
        /// _T_SV, _T_TV and _T_FV tokens.
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues;
        private CommandHandler<object> _executeCmd;
        private CommandHandler<object> _setCurrentDone;
        private double fontSize;
        private CultureInfo cultureInfo;
        /// <summary>
        /// Becomes true only after a successful command 3 reply for the current ParamValue, and is
        /// cleared by any edit to ParamValue, so Next on the second slide always reflects the shown
        /// value.
        /// </summary>
        private bool _canGoNext;

        /// <summary>
        /// A reading passes when its distance from the reference, rounded to three decimals, is
        /// strictly below this; e.g. a reference of 25 and a reading of 29.9996 give 4.9996, which
        /// rounds to 5.000 and fails, while 29.9994 rounds to 4.999 and passes.
        /// </summary>
        private const double Tolerance = 5;

        public string ParamValue
        {
            get { return _paramValue; }
            set
            {
                // The setter depends on _executeCmd and _setCurrentDone. ParamValue must not be
                // assigned before those commands are created in the constructor.
                SetProperty(ref _paramValue, value, nameof(ParamValue));
                // Every keystroke reaches here through the PropertyChanged binding, so Set is
                // enabled or disabled as the text becomes a valid float or stops being one.
                _executeCmd.RaiseCanExecuteChanged();
                // Any change invalidates earlier readings, so the user must press Set again before
                // moving on.
                _canGoNext = false;
                _setCurrentDone.RaiseCanExecuteChanged();
            }
        }

        public MptTemperatureTestPopup(WizardScenarios wizardScenarios)
        {
            // Placeholders ensure the indices exist before any device reply, since the result
            // slide and GenerateResult read all four unconditionally.
            ResultValues = new ObservableCollection<ResultItem>()
            {
                new ResultItem(), 
                new ResultItem(), 
                new ResultItem(), 
                new ResultItem(), 
            };
            fontSize = 14;

            Title = "MptTemperatureTest";

            WizardScenarios = wizardScenarios;
            IDtmUiViewModel dtmVM = WizardScenarios.GetDtmUiViewModel();
            cultureInfo = dtmVM.CurrentCulture;
            // A culture change swaps the culture used to parse the reference and format readings,
            // and clears ParamValue, which disables Set and Next until a value is entered again.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                cultureInfo = dtmVM.CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };

            var slide1 = new StandardPopup();
            slide1.TextLine1.TextWrapping = TextWrapping.Wrap;
            slide1.TextLine1.FontSize = fontSize;
            slide1.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide1.TextLine1, slide1, Title + "_DescToken"));
            slide1.TextLine2.FontSize = fontSize;
            slide1.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide1.TextLine1, slide1, Title + "_DescriptionL2"));

            Slides.Add(new WizardSlide()
            {
                Slide = slide1,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Collapsed,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            slideRead1Value = new StandardWriteParamPopup();
            slideRead1Value.TextBlock.FontSize = fontSize;
            slideRead1Value.TextLine1.FontSize = fontSize;
            slideRead1Value.StepTitle.FontSize = fontSize;
            // The input stays disabled until the command 40 reply arrives; ExecutionResponseAction
            // enables it.
            slideRead1Value.TextBoxL1.IsEnabled = false;

            slideRead1Value.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextBlock, slideRead1Value, Title + "_MeasureRef"));
            slideRead1Value.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextLine1, slideRead1Value, "SetMeasuredTemp"));
            slideRead1Value.SetBtn.Visibility = Visibility.Visible;

            // Binding with this as source and a PropertyChanged trigger, so the ParamValue setter
            // runs on each edit rather than on focus loss.
            var paramBinding = new Binding("ParamValue");
            paramBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            paramBinding.Source = this;

            slideRead1Value.TextBoxL1.SetBinding(TextBox.TextProperty, paramBinding);

            //localy method registration approach cannot be used, method cannot be unregistered
            slideRead1Value.Loaded += (sender, e) =>
                {
                    // Each load restarts the sequence: Set is locked, the old reference is
                    // cleared, and a new backup is prepared, whose reply continues in
                    // ExecutionBackupResponseAction.
                    slideRead1Value.SetBtn.IsEnabled = false;
                    ParamValue = "";
                    PrepareDeviceBackup(null);
                };
            _executeCmd = new CommandHandler<object>(SetRefAndGetTemps, CanExecute);
            slideRead1Value.SetBtn.Command = _executeCmd;
            // Next on the measurement slide is gated by _canGoNext instead of being always
            // available.
            _setCurrentDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide()
            {
                Slide = slideRead1Value,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            slideResult = new ResultTablePopup();
            slideResult.TextLine3Left.Visibility = Visibility.Visible;
            slideResult.TextLine3Right.Visibility = Visibility.Visible;
            slideResult.TextLine4Left.Visibility = Visibility.Visible;
            slideResult.TextLine4Right.Visibility = Visibility.Visible;
            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, "ValueReadFromDevice"));
            slideResult.TextLine1Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine1Left, slideResult, Title + "_T_PV"));
            slideResult.TextLine2Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine2Left, slideResult, Title + "_T_SV"));
            slideResult.TextLine3Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine3Left, slideResult, Title + "_T_TV"));
            slideResult.TextLine4Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine4Left, slideResult, Title + "_T_FV"));
            slideResult.Loaded += (sender, e) =>
            {
                // Hiding the close button on the result slide leaves Done as the way out, which
                // makes Execute send the SIL status update.
                WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
                // Texts are copied from ResultValues on each load, so they show the readings from
                // the last successful command 3 reply.
                slideResult.TextTitleLeft.Text = "T ref=" + ParamValue + "°C";
                slideResult.TextLine1Right.Text = ResultValues[0].Right;
                slideResult.TextLine2Right.Text = ResultValues[1].Right;
                slideResult.TextLine3Right.Text = ResultValues[2].Right;
                slideResult.TextLine4Right.Text = ResultValues[3].Right;
                // The success text is used only when all four readings are within Tolerance; one
                // failure selects the fail text.
                if (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result && ResultValues[3].Result)
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultSuccess"));
                }
                else
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultFail"));
                }
            };

            Slides.Add(new WizardSlide()
            {
                Slide = slideResult,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = "Done",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = true,
                NextBtn = new CommandHandler<object>(Execute),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });
        }

        /// <summary>
        /// Builds the report from the result slide's visible texts, so it depends on that slide's
        /// Loaded handler having filled them; Execute calls it only when the result slide is shown.
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            var result = new SingleSilTestResultModel
            {
                TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", Title))
            };
            // Same all-four rule as the result slide; the chosen word is translated as a resource
            // token.
            var resultStatus = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result && ResultValues[3].Result ? "Positive" : "Negative";
            result.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", resultStatus));

            result.CommentTable.CommentHeader = slideResult.TextBlock.Text;
            // The first row pairs the "T ref=" caption with the column title, followed by one row
            // per reading.
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text });
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text });
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text });
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine3Left.Text, ColumnRight = slideResult.TextLine3Right.Text });
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine4Left.Text, ColumnRight = slideResult.TextLine4Right.Text });
            return result;
        }

        /// <summary>
        /// Shows the progress indicator; the reply arrives later in ExecutionBackupResponseAction,
        /// not as a return value.
        /// </summary>
        private void PrepareDeviceBackup(object obj)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "Configuration in progress...";

            var request = new FdtList<DtmRequestMessage>();

            var msg = new PrepBackupTempSilTestRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            request.Add(msg);
            WizardScenarios.Execute(request);
        }

        /// <summary>
        /// Command 3 is sent with no data; the reference is parsed again when the reply comes in,
        /// so it must still be valid at that moment.
        /// </summary>
        private void SetRefAndGetTemps(object obj)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            var request = new FdtList<DtmRequestMessage>();

            var msg1 = new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken, //title is used in one time password request. Admin password is request after first attempt to write parameter
                CommandId = 3,
                DisplayAlarm = false
            };
            request.Add(msg1);

            WizardScenarios.Execute(request);
        }

        /// <summary>
        /// Converts Value with the current culture into a float buffer and queues a write of
        /// command cmd; Convert.ToSingle throws FormatException for text it cannot parse.
        /// </summary>
        private void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            var buffer = new byte[Conversion.SizeFloat];
            Conversion.SetFloat(Convert.ToSingle(Value, cultureInfo), buffer, 0);
            // Once a write is queued, the close button is rerouted to Execute, so closing the
            // popup still clears the fixed current and restores the backup.
            IsDirtyChangeCloseBtn();

            var msg = new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken, //title is used in one time password request. Admin password is request after first attempt to write parameter
                CommandId = cmd,
                CommunicationData = buffer,
                DisplayAlarm = false,
                NewValue = Value
            };
            list.Add(msg);
        }

        /// <summary>
        /// The literal "4" parses the same way in any culture, so this conversion cannot fail on a
        /// culture switch.
        /// </summary>
        private void SetCurrentLoop(object arg)
        {
            var request = new FdtList<DtmRequestMessage>();
            AddSetFloatRequest(request, "4", 40);
            WizardScenarios.Execute(request);
        }

        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        /// <summary>
        /// Validation uses the active culture, so a decimal separator that is valid in one culture
        /// can make the same text invalid in another.
        /// </summary>
        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
        }

        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(() => Execute(), true);
        }

        /// <summary>
        /// Dispatches device replies by command number; only a code of exactly 0 counts as success,
        /// and a null code takes the error branch.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            if (code == 0)
            {
                switch (cmd)
                {
                    case 3:

                        // If the reference became invalid while the request was running, the
                        // readings are discarded and Next stays disabled.
                        if (!CanExecute(null))
                            break;
                        var refVal = Convert.ToDouble(ParamValue, cultureInfo);

                            // The four readings are taken at offsets 5, 10, 15 and 20, five bytes
                            // apart, and formatted with three decimals in the active culture.
                            ResultValues[0].RightDouble = Conversion.GetFloat(resposneBuffer, 5);
                            ResultValues[0].Right = ResultValues[0].RightDouble.ToString("F3", cultureInfo) + "°C";

                            ResultValues[1].RightDouble = Conversion.GetFloat(resposneBuffer, 10);
                            ResultValues[1].Right = ResultValues[1].RightDouble.ToString("F3", cultureInfo) + "°C";

                            ResultValues[2].RightDouble = Conversion.GetFloat(resposneBuffer, 15);
                            ResultValues[2].Right = ResultValues[2].RightDouble.ToString("F3", cultureInfo) + "°C";

                            ResultValues[3].RightDouble = Conversion.GetFloat(resposneBuffer, 20);
                            ResultValues[3].Right = ResultValues[3].RightDouble.ToString("F3", cultureInfo) + "°C";

                            // Rounding to three decimals before the comparison means differences
                            // just under the limit, such as 4.9996, count as equal to it and fail.
                            ResultValues[0].Result = Math.Round(Math.Abs(refVal - ResultValues[0].RightDouble), 3) < Tolerance;
                            ResultValues[1].Result = Math.Round(Math.Abs(refVal - ResultValues[1].RightDouble), 3) < Tolerance;
                            ResultValues[2].Result = Math.Round(Math.Abs(refVal - ResultValues[2].RightDouble), 3) < Tolerance;
                            ResultValues[3].Result = Math.Round(Math.Abs(refVal - ResultValues[3].RightDouble), 3) < Tolerance;

                            // Next is enabled only here, after all four results are stored.
                            _canGoNext = true;
                            _setCurrentDone.RaiseCanExecuteChanged();

                        break;
                    // A successful reply to the fixed-current write is the point where the user
                    // may type a reference and press Set.
                    case 40:
                        slideRead1Value.SetBtn.IsEnabled = true;
                        slideRead1Value.TextBoxL1.IsEnabled = true;
                        break;
                }
            }
            else
            {
                  // Any non-zero or missing code is shown to the user as translated text for that
                  // command and code.
                  WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code, ResoureceTranslator.GetGuiResourceProvider(""));
            }
        }

        /// <summary>
        /// Continues the chain started by PrepareDeviceBackup: a ready backup leads straight to the
        /// command 40 write; otherwise the message is shown and the controls stay locked.
        /// </summary>
        public override void ExecutionBackupResponseAction(bool isReady, string message)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            if (isReady)
            {
                SetCurrentLoop(null);
                WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            }
            else
            {
                WizardScenarios.WizardPopupViewModel.DeviceResponse = message;
            }
        }

        /// <summary>
        /// Parameterless overload for the close-button CommandHandler, which takes an Action.
        /// </summary>
        private void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Queues, in order, the write that sets the fixed current to zero, the backup restore and,
        /// when applicable, the SIL status update; ExecuteAndClose then sends them all and closes
        /// the popup.
        /// </summary>
        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> request = new FdtList<DtmRequestMessage>();

            //fix current to disable. After writing done
            WriteParametersRequest msgFixCurrent = new WriteParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            msgFixCurrent.ParameterChangeDesc.Add(
                new ParameterDescription(ParameterIds.FixedCurrentId, "0", null)
            );
            request.Add(msgFixCurrent);

            //a restoring a backup
            request.Add(new RestoreBackupTempSilTestRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId()));


            // A reference comparison with the currently shown content, so closing from an earlier
            // slide restores the device but reports no test status.
            if (slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent) //only from SIL Test tab. No X button
            {
                var msgSilTest = new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result && ResultValues[3].Result,
                    ResultTable = GenerateResult()
                };
                request.Add(msgSilTest);
            }
            WizardScenarios.ExecuteAndClose(request);
        }
    }
}
