/*
 * Runs a three-step wizard that checks the device's temperature readings against a reference
 * temperature typed in by the user. Entering the second step sends command 40 with the value 4,
 * and the Set button is enabled only after that command succeeds. Set sends command 3;
 * ExecutionResponseAction decodes three temperatures from the reply, marks each as passing when it
 * lies within Tolerance of the reference, and unlocks Next. The third step shows the readings and
 * an overall verdict. Finishing, or closing once a write has been queued, writes the fixed current
 * parameter back to "0"; finishing from the result step also reports the test outcome and a result
 * table before the wizard closes.
 */
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatra.HartDevice.Dtm.Gui.OnlineUi;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartUniversal.Dtm.Commands;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class TemperatureTestPopup : WizardScenarioModel
    {
        private string _paramValue;
        /// <summary>
        /// Every edit re-evaluates whether Set may run and clears _canGoNext, so readings taken for
        /// an earlier reference are never carried forward: the user must press Set again before
        /// Next becomes available.
        /// </summary>
        public string ParamValue { get { return _paramValue; } set { SetProperty(ref _paramValue, value); _executeCmd.RaiseCanExecuteChanged(); _canGoNext = false; _setCurrentDone.RaiseCanExecuteChanged(); } }

        private StandardWriteParamPopup slideRead1Value;
        private ResultTablePopup slideResult;
        /// <summary>
        /// Holds exactly three items, matched by index to the sensor, AC and CPU rows of the result
        /// slide (index 0 to TextLine1, 1 to TextLine2, 2 to TextLine3).
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues;
        private CommandHandler<object> _executeCmd;
        private CommandHandler<object> _setCurrentDone;

        double fontSize = 14;
        private CultureInfo cultureInfo;
        /// <summary>
        /// Set to true only by a successful command 3 response and reset by every ParamValue
        /// change; it drives whether Next is enabled on the measurement step.
        /// </summary>
        private bool _canGoNext;
        /// <summary>
        /// Exclusive bound on the absolute difference between the reference and each reading, in
        /// the same degrees as the entered reference.
        /// </summary>
        private const double Tolerance = 5;
        private RevDifferencesTemperatureTest RevisionDifferences;

        public TemperatureTestPopup(WizardScenarios wizardScenarios)
            : base()
        {
            Title = "TemperatureTest";
            WizardScenarios = wizardScenarios;

            var dtmVM = WizardScenarios.GetDtmUiViewModel();
            // The culture parses the typed reference and formats the readings. On a culture change
            // the text is cleared, because a value typed for the old culture (for example "25,5")
            // may be parsed differently or rejected under the new one.
            cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
            ((ICurrentCultureInfo)dtmVM).CurrentCultureChanged += (sender, e) =>
                {
                    cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
                    WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                    ParamValue = "";
                };

            // The view model must be an OnlineParameterUiViewModel at this point; its CPU revision
            // selects which description token the first step shows.
            RevisionDifferences = new RevDifferencesTemperatureTest(((dtmVM as OnlineParameterUiViewModel).DeviceCpuRevision), Title);

            StandardPopup slideStart = new StandardPopup();
            slideStart.TextLine1.TextWrapping = System.Windows.TextWrapping.Wrap;
            slideStart.TextLine1.FontSize = fontSize;
            slideStart.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideStart.TextLine1, slideStart, RevisionDifferences.Step1DescToken));
            slideStart.TextLine2.FontSize = fontSize;
            slideStart.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideStart.TextLine1, slideStart, Title + "_DescriptionL2"));

            Slides.Add(new WizardSlide()
            {
                Slide = slideStart,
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

            slideRead1Value.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextBlock, slideRead1Value, Title + "_MeasureRef"));
            slideRead1Value.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextLine1, slideRead1Value, "SetMeasuredTemp"));
            slideRead1Value.SetBtn.Visibility = Visibility.Visible;

            // The PropertyChanged trigger pushes every keystroke into ParamValue, so the Set
            // button's enabled state follows the text as it is typed.
            Binding firstValueBinding = new Binding("ParamValue");
            firstValueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            firstValueBinding.Source = this;
            slideRead1Value.TextBoxL1.SetBinding(TextBox.TextProperty, firstValueBinding);

            // Runs each time the step is shown, including on return via Previous. It disables Set,
            // clears the reference and sends command 40; Set is re-enabled only by the successful
            // command 40 response in ExecutionResponseAction.
            slideRead1Value.Loaded += (sender, e) =>
            {
                slideRead1Value.SetBtn.IsEnabled = false;
                ParamValue = "";
                SetCurrentLoop(null);
            };

            // Set can run only while ParamValue passes FloatValidation in the current culture;
            // Next on this step depends only on _canGoNext.
            _executeCmd = new CommandHandler<object>(SetRefAndGetTemps, CanExecute);
            slideRead1Value.SetBtn.Command = _executeCmd;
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

            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, "ValueReadFromDevice"));
            slideResult.TextLine1Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine1Left, slideResult, Title + "_T_sensor"));
            slideResult.TextLine2Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine2Left, slideResult, Title + "_T_AC"));
            slideResult.TextLine3Left.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine3Left, slideResult, Title + "_T_CPU"));

            // This step is reachable only after a successful command 3 response, so ResultValues
            // holds readings for the reference still shown in ParamValue.
            slideResult.Loaded += (sender, e) =>
            {
                // Hiding Close leaves Done as the only way out, so the fixed current reset and the
                // result report are both sent.
                WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
                slideResult.TextTitleLeft.Text = "T ref=" + ParamValue + "°C";

                slideResult.TextLine1Right.Text = ResultValues[0].Right;
                slideResult.TextLine2Right.Text = ResultValues[1].Right;
                slideResult.TextLine3Right.Text = ResultValues[2].Right;

                if (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result)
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

            // Filled last in the constructor, but the slide handlers read this field only when the
            // slides load, so it is in place by then.
            ResultValues = new ObservableCollection<ResultItem>()
            {
                new ResultItem(),
                new ResultItem(),
                new ResultItem(),
            };
        }

        /// <summary>
        /// Builds the report from the text currently displayed on the result slide, so it only has
        /// meaningful content once that slide has loaded. Rows are the reference and column title,
        /// then the three readings.
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            SingleSilTestResultModel result = new SingleSilTestResultModel();

            result.TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", Title));
            // The test counts as positive only when all three readings are within tolerance.
            string resultToken = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result ? "Positive" : "Negative";
            result.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", resultToken));

            result.CommentTable.CommentHeader = slideResult.TextBlock.Text;

            result.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text });
            result.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text });
            result.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text });
            result.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine3Left.Text, ColumnRight = slideResult.TextLine3Right.Text });

            return result;
        }

        /// <summary>
        /// Sends only command 3 and shows the progress indicator; the readings are evaluated when
        /// the response reaches ExecutionResponseAction.
        /// </summary>
        private void SetRefAndGetTemps(object obj)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();
            list.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = 3,
                DisplayAlarm = false
            });
            WizardScenarios.Execute(list);
        }

        /// <summary>
        /// Parses Value with the current culture, encodes it as a float into a buffer of
        /// Conversion.SizeFloat bytes, and queues it with the given command id. It also redirects
        /// the Close button to Execute, so closing after this write restores the fixed current.
        /// </summary>
        private void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            byte[] buffer = new byte[Conversion.SizeFloat];
            Conversion.SetFloat(Convert.ToSingle(Value, cultureInfo), buffer, 0);
            IsDirtyChangeCloseBtn();
            list.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                CommandId = cmd,
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                DisplayAlarm = false,
                CommunicationData = buffer,
                NewValue = Value
            });
        }

        private void SetCurrentLoop(object arg)
        {
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();
            // Queues command 40 with the value 4 and sends it at once; the response enables Set.
            AddSetFloatRequest(list, "4", 40);
            WizardScenarios.Execute(list);
        }

        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
        }

        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }

        /// <summary>
        /// Every response hides the progress indicator and clears any previous device message. A
        /// null code fails the equality test and is handled like an error code.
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
                        // The reference may have been changed while command 3 was pending, so it
                        // is validated again with the same culture before it is parsed.
                        if (!CanExecute(null))
                            break;
                        double refVal = Convert.ToDouble(ParamValue, cultureInfo);
                        // The three temperatures are read at byte offsets 10, 15 and 20 of the
                        // response, five bytes apart.
                        ResultValues[0].RightDouble = Conversion.GetFloat(resposneBuffer, 10);
                        ResultValues[0].Right = ResultValues[0].RightDouble.ToString("F3", cultureInfo) + "°C";

                        ResultValues[1].RightDouble = Conversion.GetFloat(resposneBuffer, 15);
                        ResultValues[1].Right = ResultValues[1].RightDouble.ToString("F3", cultureInfo) + "°C";

                        ResultValues[2].RightDouble = Conversion.GetFloat(resposneBuffer, 20);
                        ResultValues[2].Right = ResultValues[2].RightDouble.ToString("F3", cultureInfo) + "°C";

                        // The difference is rounded to three decimals before the comparison.
                        // Example with reference 25: a reading of 29.9994 gives 4.9994, which
                        // rounds to 4.999 and passes; 29.9996 gives 4.9996, which rounds to 5.000
                        // and fails because the bound is exclusive.
                        ResultValues[0].Result = Math.Round(Math.Abs(refVal - ResultValues[0].RightDouble), 3) < Tolerance;
                        ResultValues[1].Result = Math.Round(Math.Abs(refVal - ResultValues[1].RightDouble), 3) < Tolerance;
                        ResultValues[2].Result = Math.Round(Math.Abs(refVal - ResultValues[2].RightDouble), 3) < Tolerance;

                        _canGoNext = true;
                        _setCurrentDone.RaiseCanExecuteChanged();
                        break;
                    case 40:
                        // Set becomes usable only after command 40 has succeeded on the device.
                        slideRead1Value.SetBtn.IsEnabled = true;
                        break;
                }
            }
            else
            {
                // On failure only the translated response text is shown. Set stays disabled if
                // command 40 failed, and _canGoNext stays false if command 3 failed.
                WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code, ResoureceTranslator.GetGuiResourceProvider(DtmTypeGenerator.AssemblyResourceName));
            }
        }

        /// <summary>
        /// Parameterless overload, used by the CommandHandler that replaces the Close button
        /// command.
        /// </summary>
        void Execute()
        {
            Execute(null);
        }

        void Execute(object arg)
        {
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();

            var message = new WriteParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            // Every exit through Execute writes "0" to the fixed current parameter, whichever step
            // the wizard is on.
            message.ParameterChangeDesc.Add(new ParameterDescription(ParameterIds.FixedCurrentId, "0", null));
            list.Add(message);

            // The test result is reported only when finishing from the result step; an earlier
            // close sends just the fixed current reset.
            if (slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                var updateSilTestStatusMessage = new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
                updateSilTestStatusMessage.TestName = Title;
                updateSilTestStatusMessage.TestStatus = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result;
                updateSilTestStatusMessage.ResultTable = GenerateResult();
                list.Add(updateSilTestStatusMessage);
            }
            WizardScenarios.ExecuteAndClose(list);
        }
    }

    /// <summary>
    /// Chooses the first step's description token from the device CPU revision.
    /// </summary>
    class RevDifferencesTemperatureTest
    {
        public string Step1DescToken;

        public RevDifferencesTemperatureTest(Brasatra.HartDevice.Dtm.Shared.Revision revision, string title)
        {
            // With title "TemperatureTest", a revision equal to or above Revision22 yields
            // "TemperatureTest_Description_v22"; any lower revision yields
            // "TemperatureTest_Description".
            if (revision.EquelOrHiger(Constants.Revision22))
            {
                Step1DescToken = title + "_Description_v22";
                return;
            }
            Step1DescToken = title + "_Description";
        }
    }
}
