/*
 * Runs a four-slide wizard that tests an analog output loop: a description slide, two measurement
 * steps and a result slide. Each measurement slide, every time it loads, resets its state, fills
 * ParamValue with a set point chosen by device revision and sends it with command 0x28. A
 * successful command 40 reply enables Set. Set records the typed value and sends command 254, and
 * the 0xfe reply supplies the device's own reading, which is checked against a tolerance and
 * unlocks Next. MeasureCounter chooses which ResultValues entry a step fills. Done writes
 * FixedCurrentId back to "0", reports the SIL result when the result slide is showing, and closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Gui.OnlineUi;
using Brasatra.HartDevice.Dtm.Shared.SilTest;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class AOLoopTestPopup : WizardScenarioModel
    {
        #region Private Fields

        /// <summary>
        /// Backing text for both measurement slides' text boxes. Both slides bind to it, so loading
        /// either slide overwrites whatever the other one left.
        /// </summary>
        private string _paramValue;

        private ResultTablePopup slideResult;
        private StandardWriteParamPopup slideRead1Value;
        private StandardWriteParamPopup slideRead2Value;

        /// <summary>
        /// Holds exactly two entries: index 0 for the first measurement step and index 1 for the
        /// second. Left is the value the user entered and Right is the device reading.
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues;

        private CommandHandler<object> _executeCmd;
        private CommandHandler<object> _executeCmd1;

        /// <summary>
        /// Applied to every text control of the measurement and description slides; the constructor
        /// sets it to 14.
        /// </summary>
        private double fontSize;

        /// <summary>
        /// Parses and formats every number here, typed input and displayed readings alike;
        /// refreshed when the UI culture changes.
        /// </summary>
        private CultureInfo cultureInfo;

        #endregion

        #region Public Fields and properties

        public string ParamValue
        {
            get { return _paramValue; }
            // Both Set commands re-check CanExecute on every change. The bindings update on each
            // keystroke, so the Set buttons follow the text live. This setter must not run before
            // _executeCmd and _executeCmd1 exist, or it throws on a null handler.
            set
            {
                SetProperty(ref _paramValue, value);
                _executeCmd.RaiseCanExecuteChanged();
                _executeCmd1.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Constructors

        public AOLoopTestPopup(WizardScenarios wizardScenarios)
        {
            // Two empty items are created up front because the steps write by index MeasureCounter
            // and the result slide reads indexes 0 and 1 unconditionally.
            ResultValues = new ObservableCollection<ResultItem>()
            {
                 new ResultItem() , new ResultItem () 
            };
            fontSize = 14;
            Title = "AOLoopTest";
            WizardScenarios = wizardScenarios;

            // setup culture info
            var dtmVM = WizardScenarios.GetDtmUiViewModel();
            cultureInfo = dtmVM.CurrentCulture;
            // After a culture switch the wizard values are reloaded and the entered text is
            // cleared, because it was formatted for the previous culture.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                // update culture info
                cultureInfo = dtmVM.CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };
            // The `as` cast yields null if the view model is another type, and reading
            // DeviceCpuRevision then throws. The revision fixes the set points and text tokens for
            // both steps.
            RevisionDifferences = new RevDifferencesLoopTest((dtmVM as OnlineParameterUiViewModel).DeviceCpuRevision, Title);
            #region pierwszy
            var slideDescription = new StandardPopup();
          
            slideDescription.TextLine1.TextWrapping = TextWrapping.Wrap;
            slideDescription.TextLine1.FontSize = fontSize;

            // The text comes from the translation resource keyed "AOLoopTest_Description", built
            // from Title.
            slideDescription.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideDescription.TextLine1, slideDescription, Title + "_Description"));

            // Intro slide: Previous is hidden, and Next only advances.
            var firstSlide = new WizardSlide()
            {
                Slide = slideDescription,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(WizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(WizardScenarios.GoToPrevious, true)
            };
            Slides.Add(firstSlide);
            #endregion pierwszy slajd

            #region Drugi
            slideRead1Value = new StandardWriteParamPopup();
            slideRead1Value.TextBlock.FontSize = fontSize;
            slideRead1Value.TextLine1.FontSize = fontSize;
            slideRead1Value.StepTitle.FontSize = fontSize;
            slideRead1Value.TextBlock.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextBlock, slideRead1Value, RevisionDifferences.Step1DescToken));
            slideRead1Value.TextLine1.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.TextLine1, slideRead1Value, "SetMeasuredValue"));
            slideRead1Value.StepTitle.Visibility = Visibility.Visible;
            slideRead1Value.StepTitle.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead1Value.StepTitle, slideRead1Value, RevisionDifferences.Step1TitleToken));
            slideRead1Value.SetBtn.Visibility = Visibility.Visible;

            // Two-way binding to ParamValue on this instance, updated per keystroke rather than on
            // focus loss.
            var binding = new Binding("ParamValue");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Source = this;
            slideRead1Value.TextBoxL1.SetBinding(TextBox.TextProperty, binding);
            // Runs on every display of the slide, including a return via Previous, so the step is
            // redone from scratch. Set is disabled and Next is blocked, the counter points at
            // entry 0, and the set point is written as text. For example, 20.66 becomes "20.660",
            // or "20,660" in a comma culture. That value is then sent to the device, and Set comes
            // back only with a code 0 reply to command 40.
            slideRead1Value.Loaded += (sender, e) =>
            {
                slideRead1Value.SetBtn.IsEnabled = false;
                MeasureCounter = 0;
                _canGoNext = false;
                _setCurrentDone.RaiseCanExecuteChanged();
                ParamValue = RevisionDifferences.SetPointValueStep1.ToString("F3", cultureInfo); ;
                SetCurrentLoop(null);
            };

            // Set records the measured value. It is enabled only while CanExecute accepts
            // ParamValue.
            _executeCmd = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideRead1Value.SetBtn.Command = _executeCmd;

            // Next on this step stays disabled until a successful 0xfe reply sets _canGoNext.
            _setCurrentDone = new CommandHandler<object>(WizardScenarios.GoToNext, CanGoNext);

            var slideRead1 = new WizardSlide()
            {
                Slide = slideRead1Value,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone,
                PreviousBtn = new CommandHandler(WizardScenarios.GoToPrevious, true)
            };
            Slides.Add(slideRead1);
            #endregion drugi

            #region Trzeci
            slideRead2Value = new StandardWriteParamPopup();
            slideRead2Value.TextBlock.FontSize = fontSize;
            slideRead2Value.TextLine1.FontSize = fontSize;
            slideRead2Value.StepTitle.FontSize = fontSize;
            slideRead2Value.TextBlock.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead2Value.TextBlock, slideRead2Value, RevisionDifferences.Step2DescToken));
            slideRead2Value.TextLine1.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead2Value.TextLine1, slideRead2Value, "SetMeasuredValue"));
            slideRead2Value.StepTitle.Visibility = Visibility.Visible;
            slideRead2Value.StepTitle.SetBinding(System.Windows.Controls.TextBlock.TextProperty, GenerateTranslationBindingSource(slideRead2Value.StepTitle, slideRead2Value, RevisionDifferences.Step2TitleToken));
            slideRead2Value.SetBtn.Visibility = Visibility.Visible;

            var binding1 = new Binding("ParamValue");
            binding1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding1.Source = this;
            slideRead2Value.TextBoxL1.SetBinding(TextBox.TextProperty, binding1);
            // Mirrors the first step with counter 1. Resetting the shared _canGoNext keeps Next
            // blocked until this step's own reading arrives.
            slideRead2Value.Loaded += (sender, e) =>
            {
                slideRead2Value.SetBtn.IsEnabled = false;
                MeasureCounter = 1;
                _canGoNext = false;
                _setCurrentDone1.RaiseCanExecuteChanged();
                ParamValue = RevisionDifferences.SetPointValueStep2.ToString("F3", cultureInfo); ;
                SetCurrentLoop(null);
            };

            // A separate handler instance from _executeCmd; the ParamValue setter refreshes both.
            _executeCmd1 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideRead2Value.SetBtn.Command = _executeCmd1;

            _setCurrentDone1 = new CommandHandler<object>(WizardScenarios.GoToNext, CanGoNext);

            var slideRead2 = new WizardSlide()
            {
                Slide = slideRead2Value,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone1,
                PreviousBtn = new CommandHandler(WizardScenarios.GoToPrevious, true)
            };
            Slides.Add(slideRead2);
            #endregion Trzeci slajd

            #region Czwarty slajd
            slideResult = new ResultTablePopup();
            slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleLeft, slideResult, Title + "_Result_TitleL"));
            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, Title + "_Result_TitleR"));
            // Hides the close button so the wizard ends through Done. It copies both entries'
            // texts and chooses the success text only when both entries passed.
            slideResult.Loaded += (sender, e) =>
            {
                WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
                slideResult.TextLine1Left.Text = ResultValues[0].Left;
                slideResult.TextLine1Right.Text = ResultValues[0].Right;
                slideResult.TextLine2Left.Text = ResultValues[1].Left;
                slideResult.TextLine2Right.Text = ResultValues[1].Right;
                if (ResultValues.Count > 2)
                {
                    slideResult.TextLine3Left.Text = ResultValues[2].Left;
                    slideResult.TextLine3Right.Text = ResultValues[2].Right;
                }
                if (ResultValues[0].Result && ResultValues[1].Result)
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                        GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultSuccess"));
                else
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                        GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultFail"));
            };

            #endregion Czwarty slajdpt

            // Done calls Execute(object), which writes and closes. Previous is hidden, so the
            // result slide cannot be left backwards.
            var resultSlide = new WizardSlide()
            {
                Slide = slideResult,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = "Done",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = true,
                NextBtn = new CommandHandler<object>(Execute),
                PreviousBtn = new CommandHandler(WizardScenarios.GoToPrevious, true)
            };
            Slides.Add(resultSlide);
        }

        #endregion

        

        #region Private Members

        // set measured current for analog output
        void SetMeasuredCurrent(object obj)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            ResultValues[MeasureCounter].LeftDouble = System.Convert.ToDouble(ParamValue, cultureInfo);
            ResultValues[MeasureCounter].Left = ResultValues[MeasureCounter].LeftDouble.ToString("F3", cultureInfo) + " mA";
           
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();
            // Carries no payload. 254 equals 0xfe, the case in ExecutionResponseAction that reads
            // the device's current and fills Right for the same step.
            list.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = 254,
                DisplayAlarm = false,
                DisplayLog = false
            });

            WizardScenarios.Execute(list);
        }

        /// <summary>
        /// Shared by both measurement steps. Each Loaded handler clears it, and a 0xfe reply sets
        /// it.
        /// </summary>
        private bool _canGoNext = false;
        bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        /// <summary>
        /// Index into ResultValues. It is set only by the measurement slides' Loaded handlers and
        /// read by SetMeasuredCurrent and the 0xfe reply.
        /// </summary>
        private int MeasureCounter;

        private CommandHandler<object> _setCurrentDone;
        private CommandHandler<object> _setCurrentDone1;

        /// <summary>
        /// Validation is delegated to WizardScenarios.FloatValidation with the current culture.
        /// </summary>
        bool CanExecute(object arg)
        {
           
                return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
         
        }
        
        /// <summary>
        /// Replaces the close action so that closing the wizard runs Execute(). That still writes
        /// FixedCurrentId "0", even when the test was left unfinished.
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
                WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }

        /// <summary>
        /// Clears the previous device text and the progress indicator, then dispatches on cmd only
        /// when code is 0. A non-zero or null code falls to the else branch and shows the
        /// translated response-code text instead.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            //wyczysc poprzednia wartosc, to co zwraca urzadzenie zawsze ustaw na brak komunikacji
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            // jezeli sa bledy w komendzie, wyswietl uzytkownikowi informacje
            if (code == 0)
            {
                switch (cmd)
                {
                    // 40 equals 0x28, the set-current command sent by SetCurrentLoop. A successful
                    // reply enables Set on both measurement slides.
                    case 40:
                        // enable next btn
                        _setCurrentDone.RaiseCanExecuteChanged();
                        slideRead1Value.SetBtn.IsEnabled = true;
                        slideRead2Value.SetBtn.IsEnabled = true;
                        break;
                    case 0xfe:
                        WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
                        // Four bytes starting at offset 20 of the reply hold the device's current
                        // reading.
                        double mA = GetMSP430Float(resposneBuffer, 20);
                        ResultValues[MeasureCounter].RightDouble = mA;
                        ResultValues[MeasureCounter].Right = ResultValues[MeasureCounter].RightDouble.ToString("F3", cultureInfo) + " mA";
                        // Passes when the rounded absolute difference is strictly below
                        // PviretTolerance. For example, entered 20.660 against read 20.640 gives
                        // 0.020, a pass. Against 20.620 it gives 0.040, a fail.
                        ResultValues[MeasureCounter].Result = Math.Round(Math.Abs(ResultValues[MeasureCounter].LeftDouble - ResultValues[MeasureCounter].RightDouble), 3) < PviretTolerance;
                        _canGoNext = true;
                        _setCurrentDone.RaiseCanExecuteChanged();
                        _setCurrentDone1.RaiseCanExecuteChanged();
                        break;

                }
            }
            // error, set response code description
            else
            {
                WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode
                    (code, ResoureceTranslator.GetGuiResourceProvider(null));
            }


        }

        /// <summary>
        /// Reorders the four bytes with SwapBytesInWords, then converts them with
        /// Conversion.MSP430_2_IEE754 from offset 0 of the new array.
        /// </summary>
        private float GetMSP430Float(byte[] buffer, int index)
        {
            return Brasatra.HartDevice.Dtm.Shared.Conversion.MSP430_2_IEE754(SwapBytesInWords(buffer, index), 0);
        }

        /// <summary>
        /// Swaps the bytes within each 16-bit word: bytes a,b,c,d at index become b,a,d,c in a new
        /// 4-byte array. Callers must leave index+3 inside the buffer, or indexing throws.
        /// </summary>
        private byte[] SwapBytesInWords(byte[] dword, int index)
        {
            if (dword.Length < 4)
                throw new ArgumentException();
            var wynik = new byte[4];
            wynik[0] = dword[index + 1];
            wynik[1] = dword[index];
            wynik[2] = dword[index + 3];
            wynik[3] = dword[index + 2];
            return wynik;
        }


        /// <summary>
        /// Converts Value to single precision with the current culture and packs it into a
        /// Conversion.SizeFloat buffer. It shows progress and rewires the close button, then
        /// appends a request for command cmd that keeps the original text as NewValue.
        /// </summary>
        void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            byte[] buffer = new byte[Conversion.SizeFloat];
            Conversion.SetFloat(System.Convert.ToSingle(Value, cultureInfo), buffer, 0);
            IsDirtyChangeCloseBtn();
            var req = new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = cmd,
                DisplayAlarm = false,
                CommunicationData = buffer,
                NewValue = Value
            };
            list.Add(req);
        }
        #endregion

        #region GC

        /// <summary>
        /// Created once in the constructor from the device revision. It supplies both set points
        /// and the step text tokens.
        /// </summary>
        private RevDifferencesLoopTest RevisionDifferences;
        /// <summary>
        /// Tolerance in mA, compared with the difference rounded to three decimals.
        /// </summary>
        private const double PviretTolerance = 0.032;

        /// <summary>
        /// Builds a one-request list that sends ParamValue with command 0x28. Its reply is handled
        /// as case 40.
        /// </summary>
        private void SetCurrentLoop(object arg)
        {
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();
            AddSetFloatRequest(list, ParamValue, 0x28);
            WizardScenarios.Execute(list);
        }
        
        /// <summary>
        /// Parameterless overload used where a plain CommandHandler expects an Action, as for the
        /// close button.
        /// </summary>
        private void Execute()
        {
            this.Execute(null);
        }

        /// <summary>
        /// Always writes FixedCurrentId as "0" on page AnalogOutputCalib. A SIL status update
        /// follows only when the result slide is the current content, so closing from an earlier
        /// slide records no test result. The list is executed and the wizard is closed.
        /// </summary>
        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> list = new FdtList<DtmRequestMessage>();

            var writeReq = new WriteParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PageId = "AnalogOutputCalib",
            };
            writeReq.ParameterChangeDesc.Add(new Fdt.Frame.AuditTrail.ParameterDescription(ParameterIds.FixedCurrentId, "0", null));
            list.Add(writeReq);
            // if TestPopup is current popup, generate result
            if (slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                var testResultReq = new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = ResultValues[0].Result && ResultValues[1].Result,
                    ResultTable = GenerateResult(),
                };
                list.Add(testResultReq);
            }

            WizardScenarios.ExecuteAndClose(list);
        }



        #region GenerateResult
        /// <summary>
        /// Builds the report from translated tokens and from text already on the result slide. It
        /// therefore relies on that slide's Loaded handler having filled those controls, which
        /// Execute ensures by checking the current content.
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            var result = new SingleSilTestResultModel();
            // generate token
            {
                var resText = new SydaRio.DtmManager.Globalization.ResourceToken(Constants.ResourceName, Title);
                result.TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(resText);
            }
            // generate overall result
            {
                // "Positive" or "Negative" is used as a resource key and translated; it requires
                // both steps to pass.
                var res = ResultValues[0].Result && ResultValues[1].Result?"Positive":"Negative";
                var resText = new SydaRio.DtmManager.Globalization.ResourceToken(Constants.ResourceName, res);
                result.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(resText);
            }
            // generate test comments
            {
                // Rows are the column titles followed by the two measurement lines, as they appear
                // on screen.
                result.CommentTable.CommentHeader = slideResult.TextBlock.Text;
                result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text });
                result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text });
                result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text });
            }
            return result;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// One measurement step: entered and read currents as numbers and as display text, plus the
    /// pass flag.
    /// </summary>
    class ResultItem
    {
        public string Left { get; set; }

        public string Right { get; set; }
        public double LeftDouble { get; set; }
        public double RightDouble { get; set; }
        public bool Result { get; set; }
    }

    /// <summary>
    /// Chooses set points and text tokens from the device revision. Revision22 or higher is checked
    /// first, then exactly Revision21, and every other revision takes the last branch.
    /// </summary>
    class RevDifferencesLoopTest
    {
        public double SetPointValueStep1;
        public double SetPointValueStep2;

        public string Step1TitleToken;
        public string Step2TitleToken;
        public string Step1DescToken;
        public string Step2DescToken;

        public RevDifferencesLoopTest(Revision revision, string title)
        {
            if (revision.EquelOrHiger(Constants.Revision22))
            {
                // The float literals widen to double with small binary error, such as 20.66f
                // becoming 20.6599998..., yet F3 formatting still shows "20.660".
                SetPointValueStep1 = 20.66f;
                SetPointValueStep2 = 3.28f;

                Step1DescToken = title + "_Check2066";
                Step2DescToken = title + "_Check328";
                Step1TitleToken = title + "_Check2066_Title";
                Step2TitleToken = title + "_Check328_Title";
            }
            else if (revision.Equals(Constants.Revision21))
            {
                SetPointValueStep1 = 21.00;
                SetPointValueStep2 = 3.60f;

                Step1DescToken = title + "_Check21";
                Step2DescToken = title + "_Check36";
                Step1TitleToken = title + "_Check21_Title";
                Step2TitleToken = title + "_Check36_Title";
            }
            else
            {
                SetPointValueStep1 = 22.00;
                SetPointValueStep2 = 3.60f;

                Step1DescToken = title + "_Check22";
                Step2DescToken = title + "_Check36";
                Step1TitleToken = title + "_Check22_Title";
                Step2TitleToken = title + "_Check36_Title";
            }
        }
    }
}
