/*
 * Runs a five-slide wizard that checks an analog output loop at three current values and records
 * whether each reading stays within tolerance. Each measurement slide sends command 40 with a
 * preset value when it loads. The device's response to command 40 enables the Set button. The user
 * then enters the measured current and presses Set, which stores it and sends command 237. The
 * response to command 237 supplies the device-side reading, decides pass or fail, and enables
 * Next. Closing the wizard writes the fixed current back to "0" and, from the result slide, also
 * reports the SIL test status with a result table.
 */
using System;
using System.Windows;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Gui.PopupScenarios;
using Brasatra.SharedLib.Dtm;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.Gui.ViewModel;
using System.Collections.ObjectModel;
using SydaRio.DtmManager.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using System.Globalization;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.HartDevice.Dtm.Gui.Resources;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    /// <summary>
    /// Slides are added in the constructor in display order: welcome, three measurements, result.
    /// MeasureCounter tells the shared handlers which measurement is active.
    /// </summary>
    public class MptAOLoopTestPopup : WizardScenarioModel
    {
        private string _paramValue;

        /// <summary>
        /// Fields are kept so that response handling, Execute and GenerateResult can reach these
        /// slides' controls after construction.
        /// </summary>
        private ResultTablePopup slideResult;
        private StandardWriteParamPopup slideRead1Value;
        private StandardWriteParamPopup slideRead2Value;
        private StandardWriteParamPopup slideRead3Value;

        /// <summary>
        /// One entry per measurement slide, indexed by MeasureCounter (0, 1, 2). Left holds the
        /// user-entered value and Right holds the device reading from command 237.
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues = new ObservableCollection<ResultItem>() { new ResultItem(), new ResultItem(), new ResultItem() };


        /// <summary>
        /// Shared by the text boxes of all three measurement slides through separate two-way
        /// bindings, so each slide shows and edits the same string.
        /// </summary>
        public string ParamValue
        {
            get { return _paramValue; }
            // The setter dereferences the three execute commands, so ParamValue must not be
            // assigned before the constructor has created them. Raising CanExecuteChanged makes
            // each Set button re-run CanExecute against the new text.
            set
            {
                SetProperty(ref _paramValue, value, "ParamValue");
                _executeCmd.RaiseCanExecuteChanged();
                _executeCmd1.RaiseCanExecuteChanged();
                _executeCmd2.RaiseCanExecuteChanged();
            }
        }

        public MptAOLoopTestPopup(WizardScenarios wizardScenarios)
        {
            Title = "MptAOLoopTest";
            string basicTitle = "AOLoopTest";

            WizardScenarios = wizardScenarios;
            IDtmUiViewModel dtmVM = WizardScenarios.GetDtmUiViewModel();
            cultureInfo = dtmVM.CurrentCulture;
            // Clearing ParamValue after a culture change stops text formatted with the old decimal
            // separator from being parsed later with the new culture.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                cultureInfo = dtmVM.CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };

            #region SplashScreen

            StandardPopup slideWelcome = new StandardPopup();
            slideWelcome.TextLine1.TextWrapping = TextWrapping.Wrap;
            slideWelcome.TextLine1.FontSize = fontSize;
            slideWelcome.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideWelcome.TextLine1, slideWelcome, basicTitle + "_Description"));
            Slides.Add(new WizardSlide { Slide = slideWelcome, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true, PreviousBtnVisible = Visibility.Hidden, PreviousBtnEnabled = false, NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext), PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });

            #endregion SplashScreen

            #region Read Current

            // All three measurement slides are built the same way and differ only in their
            // translation tokens, their MeasureCounter index and their preset value.
            slideRead1Value = new StandardWriteParamPopup();
            slideRead1Value.TextBlock.FontSize = fontSize;
            slideRead1Value.TextLine1.FontSize = fontSize;
            slideRead1Value.StepTitle.FontSize = fontSize;
            slideRead1Value.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextBlock, slideRead1Value, Title + "_Check2082"));
            slideRead1Value.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextLine1, slideRead1Value, "SetMeasuredValue"));
            slideRead1Value.StepTitle.Visibility = Visibility.Visible;
            slideRead1Value.StepTitle.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.StepTitle, slideRead1Value, Title + "_Check2082_Title"));
            slideRead1Value.SetBtn.Visibility = Visibility.Visible;
            // UpdateSourceTrigger.PropertyChanged pushes every keystroke into ParamValue, so the
            // Set button's enabled state follows the text as it is typed.
            Binding valueBinding = new Binding("ParamValue");
            valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            valueBinding.Source = this;
            slideRead1Value.TextBoxL1.SetBinding(TextBox.TextProperty, valueBinding);
            // Runs each time the slide is shown, also after Previous. It resets this measurement's
            // gating: Set stays disabled until the command 40 response arrives, and Next stays
            // disabled until the command 237 response arrives.
            slideRead1Value.Loaded += delegate
            {
                slideRead1Value.SetBtn.IsEnabled = false;
                MeasureCounter = 0;
                _canGoNext = false;
                _setCurrentDone.RaiseCanExecuteChanged();
                // Formats the preset with three decimals in the current culture, e.g. "20.820", or
                // "20,820" under a comma-decimal culture. That text is then sent by
                // SetCurrentLoop.
                ParamValue = Convert.ToDouble(20.82).ToString("F3", cultureInfo);
                SetCurrentLoop(null);
            };
            // Every Set button runs SetMeasuredCurrent and is enabled only while CanExecute
            // accepts ParamValue as a float in cultureInfo.
            _executeCmd = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideRead1Value.SetBtn.Command = _executeCmd;

            // Next advances only when _canGoNext is true. That flag is shared by all three
            // measurement slides and is cleared again by each slide's Loaded handler.
            _setCurrentDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);
            Slides.Add(new WizardSlide { Slide = slideRead1Value, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true, PreviousBtnVisible = Visibility.Visible, PreviousBtnEnabled = true, NextBtn = _setCurrentDone, PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });

            #endregion Read Current

            #region Read Current
            slideRead2Value = new StandardWriteParamPopup();
            slideRead2Value.TextBlock.FontSize = fontSize;
            slideRead2Value.TextLine1.FontSize = fontSize;
            slideRead2Value.StepTitle.FontSize = fontSize;
            slideRead2Value.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead2Value.TextBlock, slideRead2Value, Title + "_Check12"));
            slideRead2Value.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead2Value.TextLine1, slideRead2Value, "SetMeasuredValue"));
            slideRead2Value.StepTitle.Visibility = Visibility.Visible;
            slideRead2Value.StepTitle.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.StepTitle, slideRead1Value, Title +"_Check12_Title"));            
            slideRead2Value.SetBtn.Visibility = Visibility.Visible;
            Binding valueBinding1 = new Binding("ParamValue");
            valueBinding1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            valueBinding1.Source = this;
            slideRead2Value.TextBoxL1.SetBinding(TextBox.TextProperty, valueBinding1);
            // Same sequence as the first measurement slide, using index 1 and the preset 12
            // ("12.000").
            slideRead2Value.Loaded += delegate
            {
                slideRead2Value.SetBtn.IsEnabled = false;
                MeasureCounter = 1;
                _canGoNext = false;
                _setCurrentDone1.RaiseCanExecuteChanged();
                ParamValue = Convert.ToDouble(12).ToString("F3", cultureInfo);
                SetCurrentLoop(null);
            };
            _executeCmd1 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideRead2Value.SetBtn.Command = _executeCmd1;

            _setCurrentDone1 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);
            Slides.Add(new WizardSlide { Slide = slideRead2Value, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true, PreviousBtnVisible = Visibility.Visible, PreviousBtnEnabled = true, NextBtn = _setCurrentDone1, PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });

            #endregion Read Current

            #region Read Current
            slideRead3Value = new StandardWriteParamPopup();
            slideRead3Value.TextBlock.FontSize = fontSize;
            slideRead3Value.TextLine1.FontSize = fontSize;
            slideRead3Value.StepTitle.FontSize = fontSize;
            slideRead3Value.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead3Value.TextBlock, slideRead3Value, Title + "_Check328"));
            slideRead3Value.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead3Value.TextLine1, slideRead3Value, "SetMeasuredValue"));
            slideRead3Value.StepTitle.Visibility = Visibility.Visible;
            slideRead3Value.StepTitle.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.StepTitle, slideRead1Value, Title + "_Check328_Title"));
            slideRead3Value.SetBtn.Visibility = Visibility.Visible;
            Binding valueBinding2 = new Binding("ParamValue");
            valueBinding2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            valueBinding2.Source = this;
            slideRead3Value.TextBoxL1.SetBinding(TextBox.TextProperty, valueBinding2);
            // Same sequence as the first measurement slide, using index 2 and the preset 3.28
            // ("3.280").
            slideRead3Value.Loaded += delegate
            {
                slideRead3Value.SetBtn.IsEnabled = false;
                MeasureCounter = 2;
                _canGoNext = false;
                _setCurrentDone2.RaiseCanExecuteChanged();
                ParamValue = Convert.ToDouble(3.28).ToString("F3", cultureInfo);
                SetCurrentLoop(null);
            };
            _executeCmd2 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideRead3Value.SetBtn.Command = _executeCmd2;

            _setCurrentDone2 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide { Slide = slideRead3Value, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true, PreviousBtnVisible = Visibility.Visible, PreviousBtnEnabled = true, NextBtn = _setCurrentDone2, PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });

            #endregion Read Current

            #region ResultPage
            slideResult = new ResultTablePopup();

            slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextTitleLeft, slideResult, basicTitle + "_Result_TitleL"));
            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, basicTitle + "_Result_TitleR"));


            // Fills the result table from ResultValues each time the slide loads. This must happen
            // before GenerateResult, which reads these text blocks back.
            slideResult.Loaded += delegate
            {
                // Hiding Close leaves Done as the way out from this slide, and Done runs Execute.
                WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
                slideResult.TextLine1Left.Text = ResultValues[0].Left;
                slideResult.TextLine1Right.Text = ResultValues[0].Right;
                slideResult.TextLine2Left.Text = ResultValues[1].Left;
                slideResult.TextLine2Right.Text = ResultValues[1].Right;
                if (ResultValues.Count > 2)
                {
                    slideResult.TextLine3Left.Text = ResultValues[2].Left;
                    slideResult.TextLine3Left.Visibility = Visibility.Visible;
                    slideResult.TextLine3Right.Text = ResultValues[2].Right;
                    slideResult.TextLine3Right.Visibility = Visibility.Visible;
                }
                // The success text is shown only if all three measurements passed. Any single
                // failure selects the fail text.
                if (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result)
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, basicTitle + "_ResultSuccess"));
                }
                else
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, basicTitle + "_ResultFail"));
                }
            };
            #endregion


            // Done calls Execute(object). Because MainPopupContent is this slide at that moment,
            // the SIL test status is sent along with the current reset.
            Slides.Add(new WizardSlide { Slide = slideResult, NextBtnVisible = Visibility.Visible, NextBtnEnabled = true,
                NextBtnContent = "Done", PreviousBtnVisible = Visibility.Hidden, PreviousBtnEnabled = true, NextBtn = new CommandHandler<object>(Execute), PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true) });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the constructor applies font sizes.
        /// </summary>
        double fontSize = 14;
        private CultureInfo cultureInfo;
        /// <summary>
        /// Set true only by a successful command 237 response. Each measurement slide's Loaded
        /// handler sets it back to false.
        /// </summary>
        private bool _canGoNext;
        /// <summary>
        /// Index into ResultValues for the slide currently loaded. SetMeasuredCurrent and the
        /// command 237 response both use it, so they must refer to the same slide.
        /// </summary>
        private int MeasureCounter;
        private CommandHandler<object> _executeCmd;
        private CommandHandler<object> _executeCmd1;
        private CommandHandler<object> _executeCmd2;
        private CommandHandler<object> _setCurrentDone;
        private CommandHandler<object> _setCurrentDone1;
        private CommandHandler<object> _setCurrentDone2;
        
        /// <summary>
        /// Records the user's value as the reference for the active measurement, then asks the
        /// device for its reading with command 237. The progress indicator stays visible until
        /// ExecutionResponseAction clears it.
        /// </summary>
        private void SetMeasuredCurrent(object obj)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            ResultValues[MeasureCounter].LeftDouble = Convert.ToDouble(ParamValue, cultureInfo);
            ResultValues[MeasureCounter].Left = ResultValues[MeasureCounter].LeftDouble.ToString("F3", cultureInfo) + " mA";

            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            requestMessages.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                CommandId = 237,
                DisplayAlarm = false
            });
            WizardScenarios.Execute(requestMessages);
        }

        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        /// <summary>
        /// Accepts ParamValue only if WizardScenarios.FloatValidation approves it in the current
        /// culture. Empty text after a culture change therefore depends on that check.
        /// </summary>
        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
        }

        /// <summary>
        /// Points the popup's Close button at Execute, so closing after any float write still
        /// resets the fixed current to "0".
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }

        /// <summary>
        /// Exclusive limit, in mA, on the rounded difference between the entered and the
        /// device-reported value.
        /// </summary>
        private const double PviretTolerance = 0.032d;

        /// <summary>
        /// Handles device replies for both commands. A null code fails the code == 0 test, so it
        /// takes the same path as an error code and shows a translated message in DeviceResponse.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
            if (code == 0)
                switch (cmd)
                {
                    // Command 40 acknowledged: Set becomes usable on all three measurement slides.
                    // Next stays blocked because _canGoNext is still false.
                    case 40:
                        _setCurrentDone.RaiseCanExecuteChanged();
                        slideRead1Value.SetBtn.IsEnabled = true;
                        slideRead2Value.SetBtn.IsEnabled = true;
                        slideRead3Value.SetBtn.IsEnabled = true;
                        break;
                    case 237:
                        WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
                        // Reads a float starting at byte 2 of the response as the device-side
                        // current.
                        var res = resposneBuffer.GetFloat(2);
                        ResultValues[MeasureCounter].RightDouble = res;
                        ResultValues[MeasureCounter].Right = ResultValues[MeasureCounter].RightDouble.ToString("F3", cultureInfo) + " mA";
                        // Example: entered 12.000 and read 12.025 gives a difference of 0.025,
                        // which passes. Read 12.032 gives 0.032, which is not below the limit and
                        // fails. Rounding to three decimals first turns 0.0319996 into 0.032,
                        // which also fails.
                        ResultValues[MeasureCounter].Result = Math.Round(Math.Abs(ResultValues[MeasureCounter].LeftDouble - ResultValues[MeasureCounter].RightDouble), 3) < PviretTolerance;
                        _canGoNext = true;
                        _setCurrentDone.RaiseCanExecuteChanged();
                        _setCurrentDone1.RaiseCanExecuteChanged();
                        _setCurrentDone2.RaiseCanExecuteChanged();
                        break;
                }
            else
                WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode(code, ResoureceTranslator.GetGuiResourceProvider(""));
        }
        /// <summary>
        /// Reorders bytes with SwapBytesInWords, then converts the four bytes with
        /// Conversion.MSP430_2_IEE754, starting at offset 0 of the reordered array.
        /// </summary>
        private float GetMSP430Float(byte[] buffer, int index)
        {
            return Conversion.MSP430_2_IEE754(SwapBytesInWords(buffer, index), 0);
        }

        /// <summary>
        /// Swaps the two bytes inside each 16-bit word: bytes a, b, c, d at index become b, a, d,
        /// c. Bytes index to index+3 must exist, otherwise the indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        private byte[] SwapBytesInWords(byte[] dword, int index)
        {
            if (dword.Length < 4)
                throw new ArgumentException();
            return new[] 
                { 
                    dword[index + 1], 
                    dword[index], 
                    dword[index + 3], 
                    dword[index + 2] 
                };
        }

        /// <summary>
        /// Encodes Value as a float into a buffer of Conversion.SizeFloat bytes and queues it as
        /// the data of command cmd. The text itself is kept as NewValue. Convert.ToSingle throws if
        /// Value does not parse in cultureInfo.
        /// </summary>
        private void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            var buffer = new byte[Conversion.SizeFloat];
            Conversion.SetFloat(Convert.ToSingle(Value, cultureInfo), buffer, 0);
            IsDirtyChangeCloseBtn();
            list.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = cmd,
                DisplayAlarm = false,
                CommunicationData = buffer,
                NewValue = Value,                
            });

        }

        /// <summary>
        /// Writes the current ParamValue with command 40. It is called from each measurement
        /// slide's Loaded handler after the preset has been placed in ParamValue.
        /// </summary>
        private void SetCurrentLoop(object arg)
        {
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            AddSetFloatRequest(requestMessages, ParamValue, 40);
            WizardScenarios.Execute(requestMessages);
        }

        /// <summary>
        /// Parameterless overload for the Close button's CommandHandler. It forwards to
        /// Execute(object).
        /// </summary>
        private void Execute()
        {
            Execute(null);
        }
        /// <summary>
        /// Used both by Done and by Close after a write. It always queues the fixed current reset,
        /// then sends everything and closes the popup.
        /// </summary>
        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            var execAna1 = new WriteParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PageId = "AnalogOutputCalib",
            };
            execAna1.ParameterChangeDesc.Add(new ParameterDescription(ParameterIds.FixedCurrentId, "0", null));  //set fixed current to 0
            requestMessages.Add(execAna1);
            // The SIL test status is sent only when the wizard is closed from the result slide.
            // Closing from an earlier slide just resets the current.
            if (slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                var setSilTestStatus = new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result,
                    ResultTable = GenerateResult()
                };
                requestMessages.Add(setSilTestStatus);
            }
            // Sends the queued requests in order: first the reset, then the status update if it
            // was added.
            WizardScenarios.ExecuteAndClose(requestMessages);
        }

        /// <summary>
        /// Builds the report from the text blocks the result slide already shows. The first row
        /// holds the column titles, followed by one row per measurement. The overall status is
        /// translated from the token "Positive" or "Negative".
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            SingleSilTestResultModel singleTest = new SingleSilTestResultModel();
            singleTest.TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", Title));
            string ResultP = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result ? "Positive" : "Negative";
            singleTest.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", ResultP));
            // CommentHeader takes whichever success or fail text was bound when the result slide
            // loaded.
            singleTest.CommentTable.CommentHeader = slideResult.TextBlock.Text;
            singleTest.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text});
            singleTest.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text });
            singleTest.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text });
            singleTest.CommentTable.Rows.Add(new ResultRow() { ColumnLeft = slideResult.TextLine3Left.Text, ColumnRight = slideResult.TextLine3Right.Text });
            return singleTest;
        }
    }
}
