/*
 * Builds a six-slide wizard that zeroes the device's primary variable, then has the user enter
 * three measured loop currents and checks each one against 4, 12 and 20 mA. Slide 1 sends command
 * 43 through SetZeroPV, and ExecutionResponseAction unlocks Next once the device answers with code
 * 0. Slides 3 to 5 share one text box binding to ParamValue. Each of their Loaded handlers sets
 * MeasureCounter, clears the value and relocks Next, and SetMeasuredCurrent fills the matching
 * ResultValues entry. The result slide fills its table when loaded, and Done calls Execute, which
 * reports the SIL test status built by GenerateResult before closing. A single _canGoNext flag
 * gates every Next command, so each gated slide resets it when loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Globalization;
using System.Windows;
using System.Windows.Data;
using Brasatra.HartDevice.Dtm.Gui.OnlineUi;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using System.Windows.Controls;

using Brasatra.SharedLib.Dtm.PopupScenarios;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class MeasurePressureTestPopup : WizardScenarioModel
    {
        public string ParamValue
        {
            get { return _paramValue; }
            // The measurement text boxes update this on every keystroke
            // (UpdateSourceTrigger.PropertyChanged). Raising CanExecuteChanged re-runs CanExecute,
            // so the Set buttons enable only while the text passes FloatValidation for the current
            // culture.
            set
            {
                SetProperty(ref _paramValue, value);

                // By the time this runs, _executeCmd holds the slide 3 handler, because the field
                // is reassigned after slide 1 is built. Slide 1's button keeps its own handler,
                // which has no CanExecute predicate.
                _executeCmd.RaiseCanExecuteChanged();
                _executeCmd1.RaiseCanExecuteChanged();
                _executeCmd2.RaiseCanExecuteChanged();
            }
        }

        private string _paramValue;

        public MeasurePressureTestPopup(WizardScenarios wizardScenarios)
        {
            Title = "MeasurePressureTest";

            WizardScenarios = wizardScenarios;



            var dtmVM = WizardScenarios.GetDtmUiViewModel();

            cultureInfo = dtmVM.CurrentCulture;
            // On a culture change, the stored culture is refreshed and ParamValue is cleared. This
            // keeps text typed with the old decimal separator from being parsed under the new one.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                cultureInfo = dtmVM.CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };


            // The as-cast requires the DTM view model to be an OnlineParameterUiViewModel;
            // otherwise it yields null and reading DeviceCpuRevision throws. The CPU revision
            // chooses the step 1 description token.
            RevisionDifferences = new RevDifferencesPressureTest((dtmVM as OnlineParameterUiViewModel).DeviceCpuRevision, Title);

            #region init slide 1  

            var zeroPvSlide = new StandardButtonPopup();

            zeroPvSlide.TextLine1.FontSize = fontSize;
            zeroPvSlide.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(zeroPvSlide.TextLine1, zeroPvSlide, "SetMeasuredValue_ZeroPv"));

            // Shows the live value of online parameter 1, with its unit bound from Param1.Unit.
            zeroPvSlide.TextBox.SetBinding(TextBox.TextProperty, wizardScenarios.GetBindingOnlineParameter1Value());
            var bindingInit = new Binding("Unit")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = wizardScenarios.WizardPopupViewModel.Param1
            };
            zeroPvSlide.TextBoxUnit.SetBinding(TextBlock.TextProperty, bindingInit);


            // Every time this slide loads, Next is locked until command 43 succeeds, so coming
            // back here means zeroing again.
            zeroPvSlide.Loaded += (sender, e) =>
            {
                _canGoNext = false;
                _setZeroPvDone.RaiseCanExecuteChanged();
            };


            _executeCmd = new CommandHandler<object>(SetZeroPV);

            zeroPvSlide.Button.Command = _executeCmd;
            zeroPvSlide.Button.SetBinding(ContentControl.ContentProperty,
                GenerateTranslationBindingSource(zeroPvSlide.Button, zeroPvSlide, "SetPvZero"));


            // Next on slide 1 is gated by CanGoNext, which becomes true only in
            // ExecutionResponseAction after a successful command 43.
            _setZeroPvDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = zeroPvSlide,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = false,
                NextBtn = _setZeroPvDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion

            #region init slide 2 - descriptions
            // A plain description slide whose Next is not gated.
            var title = new StandardPopup();
            title.TextLine1.TextWrapping = TextWrapping.Wrap;
            title.TextLine1.FontSize = fontSize;
            title.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(title.TextLine1, title, $"{Title}_Description"));


            Slides.Add(new WizardSlide
            {
                Slide = title,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion

            #region init slide 3 - called Step1 in xml
            var res1 = new StandardWriteParamPopup();

            res1.TextBlock.FontSize = fontSize;
            res1.TextLine1.FontSize = fontSize;
            res1.StepTitle.FontSize = fontSize;

            res1.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res1.TextBlock, res1, RevisionDifferences.Step1DescToken));

            res1.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res1.TextLine1, res1, "SetMeasuredValue"));
            res1.StepTitle.Visibility = Visibility.Visible;
            res1.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res1.StepTitle, res1, $"{Title}_StepTitle"));

            res1.SetBtn.Visibility = Visibility.Visible;
            // This one binding object is reused for the text boxes on slides 4 and 5, so all three
            // edit the same ParamValue. Each slide's Loaded handler clears it.
            var tb1Binding = new Binding("ParamValue")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = this
            };
            res1.TextBoxL1.SetBinding(TextBox.TextProperty, tb1Binding);

            // Selects ResultValues[0] (expected 4 mA) and relocks Next until a value has been set.
            res1.Loaded += (sender, e) =>
            {
                MeasureCounter = 0;
                ParamValue = "";
                _canGoNext = false;
                _setCurrentDone.RaiseCanExecuteChanged();
            };


            // Overwrites the _executeCmd field from slide 1; that button already holds its own
            // handler, so only the field reference changes.
            _executeCmd = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            res1.SetBtn.Command = _executeCmd;

            _setCurrentDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = res1,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion

            #region init slide 4 - called Step2 in xml
            var res2 = new StandardWriteParamPopup();

            res2.TextBlock.FontSize = fontSize;
            res2.TextLine1.FontSize = fontSize;
            res2.StepTitle.FontSize = fontSize;

            res2.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res2.TextBlock, res2, RevisionDifferences.Step2DescToken));

            res2.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res2.TextLine1, res2, "SetMeasuredValue"));
            res2.StepTitle.Visibility = Visibility.Visible;
            res2.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res2.StepTitle, res2, $"{Title}_StepTitle"));
            res2.SetBtn.Visibility = Visibility.Visible;

            res2.TextBoxL1.SetBinding(TextBox.TextProperty, tb1Binding);

            _executeCmd1 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            res2.SetBtn.Command = _executeCmd1;
            // Selects ResultValues[1] (expected 12 mA) for this slide.
            res2.Loaded += (sender, e) =>
            {
                MeasureCounter = 1;
                ParamValue = "";
                _canGoNext = false;
                _setCurrentDone1.RaiseCanExecuteChanged();
            };

            _setCurrentDone1 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = res2,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone1,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion

            #region init slide 5 - called Step3 in xml
            var res3 = new StandardWriteParamPopup();


            res3.TextBlock.FontSize = fontSize;
            res3.TextLine1.FontSize = fontSize;
            res3.StepTitle.FontSize = fontSize;

            res3.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res3.TextBlock, res3, RevisionDifferences.Step3DescToken));

            res3.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res3.TextLine1, res3, "SetMeasuredValue"));
            res3.StepTitle.Visibility = Visibility.Visible;
            res3.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(res3.StepTitle, res3, $"{Title}_StepTitle"));
            res3.SetBtn.Visibility = Visibility.Visible;

            res3.TextBoxL1.SetBinding(TextBox.TextProperty, tb1Binding);


            _executeCmd2 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            res3.SetBtn.Command = _executeCmd2;

            // Selects ResultValues[2] (expected 20 mA) for this slide.
            res3.Loaded += (sender, e) =>
            {
                MeasureCounter = 2;
                ParamValue = "";
                _canGoNext = false;
                _setCurrentDone2.RaiseCanExecuteChanged();
            };

            _setCurrentDone2 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = res3,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone2,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion

            #region init slide result
            // Kept in a field because GenerateResult reads its texts and Execute compares it with
            // the current popup content.
            slideResult = new ResultTablePopup();
            slideResult.TextLine3Left.Visibility = Visibility.Visible;
            slideResult.TextLine3Right.Visibility = Visibility.Visible;



            slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleLeft, slideResult, $"{Title}_Result_TitleL"));
            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, $"{Title}_Result_TitleR"));

            // Fills the table from ResultValues and picks the summary text whenever the result
            // slide is shown.
            slideResult.Loaded += (sender, e) =>
            {
                // Hiding Close here leaves Done as the way to finish, and Done sends the status
                // report.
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

                // Success needs all three points within tolerance. For example, readings of 4.005,
                // 12.010 and 20.013 give a failure, because the third differs by 0.013.
                if (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result)
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                        GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, $"{Title}_ResultSuccess"));

                }
                else
                {
                    slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                        GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, $"{Title}_ResultFail"));
                }
            };

            #endregion

            #region como termino
            // Done runs Execute, which sends the test status because this slide is the current
            // content, and then closes the wizard.
            Slides.Add(new WizardSlide
            {
                Slide = slideResult,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                NextBtnContent = "Done",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = true,
                NextBtn = new CommandHandler<object>(Execute),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true),
            });
            #endregion
        }

        /// <summary>
        /// Reads the texts already shown on the result slide, so it only gives a full table after
        /// that slide's Loaded handler has run. The nested initializers fill the CommentTable and
        /// Rows instances the model already holds, rather than replacing them.
        /// </summary>
        SingleSilTestResultModel GenerateResult()
        {
            return new SingleSilTestResultModel()
            {
                TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", Title)),
                ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new ResourceToken("", (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result) ? "Positive" : "Negative")),
                CommentTable =
                {
                    CommentHeader = slideResult.TextBlock.Text,
                    Rows =
                    {
                        new ResultRow {ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text},
                        new ResultRow {ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text},
                        new ResultRow {ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text},
                        new ResultRow {ColumnLeft = slideResult.TextLine3Left.Text, ColumnRight = slideResult.TextLine3Right.Text}
                    }
                }
            };
        }

        /// <summary>
        /// Shows the progress indicator and sends command 43 with alarm display turned off. The
        /// reply comes back through ExecutionResponseAction, which hides the progress indicator
        /// again.
        /// </summary>
        private void SetZeroPV(object obj)
        {

            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            var requests = new FdtList<DtmRequestMessage>();
            requests.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = 43,
                DisplayAlarm = false
            });
            WizardScenarios.Execute(requests);
        }
        /// <summary>
        /// Records the typed current for the active step without contacting the device. For
        /// example, at step 1, "12.008" gives Left "12.008 mA", Right "12.000 mA", and a difference
        /// of 0.008, so the step passes.
        /// </summary>
        private void SetMeasuredCurrent(object obj)
        {

            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            ResultValues[MeasureCounter].LeftDouble = Convert.ToDouble(ParamValue, cultureInfo);
            ResultValues[MeasureCounter].Left = ResultValues[MeasureCounter].LeftDouble.ToString("F3", cultureInfo) + " mA";
            ResultValues[MeasureCounter].Right = ResultValues[MeasureCounter].RightDouble.ToString("F3", cultureInfo) + " mA";
            // The difference is rounded to three decimals before it is compared, so binary noise
            // in the subtraction does not decide the outcome. For example, 4.013 gives 0.013,
            // which fails.
            ResultValues[MeasureCounter].Result = (Math.Round(Math.Abs(ResultValues[MeasureCounter].LeftDouble - ResultValues[MeasureCounter].RightDouble), 3) < Tolerance);
            // One shared flag unlocks Next, and all three measurement Next commands are refreshed
            // because only the visible slide's command matters.
            _canGoNext = true;

            _setCurrentDone.RaiseCanExecuteChanged();
            _setCurrentDone1.RaiseCanExecuteChanged();
            _setCurrentDone2.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Shared gate for the Next commands of slides 1, 3, 4 and 5.
        /// </summary>
        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }
        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
        }
        /// <summary>
        /// Points the popup's Close button at Execute, which sends a status only when the result
        /// slide is showing, and closes in every case.
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }
        /// <summary>
        /// A null code is not equal to 0, so it takes the error branch like any other non-zero
        /// response. On success, only command 43 unlocks Next.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
            if (code == 0)
            {
                if (cmd == 43)
                {
                    _canGoNext = true;
                    _setZeroPvDone.RaiseCanExecuteChanged();
                }
            }
            else
            {
                // Turns the device response code for this command into translated text that is
                // shown to the user.
                WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code, ResoureceTranslator.GetGuiResourceProvider(""));
            }
        }

        /// <summary>
        /// Parameterless overload for the non-generic CommandHandler used by the Close button.
        /// </summary>
        private void Execute()
        {
            Execute(null);
        }

        private void Execute(object arg)
        {
            var requests = new FdtList<DtmRequestMessage>();

            // The status report is sent only when the wizard is on the result slide. Closing from
            // any earlier slide sends an empty request list.
            if(slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent)
                requests.Add(new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result),
                    ResultTable = GenerateResult()
                });
            WizardScenarios.ExecuteAndClose(requests);
        }


        /// <summary>
        /// The float literal is widened to double, so the limit is close to, but not exactly,
        /// 0.012. A value of 0.011 passes and 0.013 fails.
        /// </summary>
        private const double Tolerance = 0.012f;
        /// <summary>
        /// Reference currents for the three steps, held in RightDouble. Each step's measured value
        /// is written into LeftDouble, and the formatted texts and pass flag are set next to it.
        /// </summary>
        private readonly ObservableCollection<ResultItem> ResultValues = new ObservableCollection<ResultItem>
                {
                    new ResultItem(){RightDouble = 4.00},
                    new ResultItem(){RightDouble = 12.00},
                    new ResultItem(){RightDouble = 20.00},
                };
        private ResultTablePopup slideResult;

        /// <summary>
        /// _executeCmd is assigned twice in the constructor and finally holds the slide 3 Set
        /// handler; _executeCmd1 and _executeCmd2 belong to slides 4 and 5.
        /// </summary>
        CommandHandler<object> _executeCmd, _executeCmd1, _executeCmd2;
        CommandHandler<object> _setZeroPvDone, _setCurrentDone, _setCurrentDone1, _setCurrentDone2;

        double fontSize = 14;

        CultureInfo cultureInfo;

        /// <summary>
        /// Cleared by each gated slide on load, and set by a successful command 43 or by
        /// SetMeasuredCurrent.
        /// </summary>
        private bool _canGoNext = false;

        /// <summary>
        /// Index into ResultValues (0 to 2), set by the Loaded handlers of slides 3 to 5.
        /// </summary>
        int MeasureCounter = 0;
        private RevDifferencesPressureTest RevisionDifferences;

    }

    /// <summary>
    /// Picks the translation tokens for the three step descriptions according to the device CPU
    /// revision.
    /// </summary>
    internal class RevDifferencesPressureTest
    {
        public string Step1DescToken;
        public string Step2DescToken;
        public string Step3DescToken;

        public RevDifferencesPressureTest(Revision revision, string title)
        {
            // Devices at Revision22 or later get a separate step 1 description token; steps 2 and
            // 3 use the same tokens in both branches.
            if (revision.EquelOrHiger(Constants.Revision22))
            {
                Step1DescToken = title + "_0_PercentOfRange_v22";
                Step2DescToken = title + "_50_PercentOfRange"; // the same as before
                Step3DescToken = title + "_100_PercentOfRange"; // the same as before
            }
            else
            {
                Step1DescToken = title + "_0_PercentOfRange";
                Step2DescToken = title + "_50_PercentOfRange";
                Step3DescToken = title + "_100_PercentOfRange";
            }
        }
    }
}
