/*
 * Runs a test wizard of five slides: a description, three entry slides and a result table. On each
 * entry slide the user types a measured current, which is compared with a fixed expected value of
 * 4, 12 or 20 mA. All three entry text boxes share one bound ParamValue. Each slide's Loaded
 * handler sets _measureCounter, which chooses the ResultValues item that the Set button fills. A
 * shared _canGoNext flag keeps Next disabled until Set has run on that slide. Done sends the
 * overall pass or fail status and a translated result table in an UpdateSilTestStatusRequest, then
 * closes the wizard.
 */
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using SydaRio.DtmManager.Gui.ViewModel;
using System.Windows.Data;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class ProcessingTemperatureTestPopup : WizardScenarioModel
    {
        public ProcessingTemperatureTestPopup(WizardScenarios wizardScenarios)
        {
            Title = "ProcessingTemperatureTest";
            WizardScenarios = wizardScenarios;

            // The view model is cast to ICurrentCultureInfo several times below, so it must
            // implement that interface as well as IDtmUiViewModel.
            var dtmVM = (IDtmUiViewModel)WizardScenarios.GetDtmUiViewModel();
            // The culture is captured once here and refreshed by the handler below; it is used
            // both to validate and to parse the typed value.
            _cultureInfo = (dtmVM as ICurrentCultureInfo).CurrentCulture;

            (dtmVM as ICurrentCultureInfo).CurrentCultureChanged += (sender, e) =>
            {
                // Switching culture clears the entry, so text typed in the old number format is
                // never parsed under the new one. For example, "4,031" typed under a comma culture
                // is not read under a dot culture.
                _cultureInfo = (dtmVM as ICurrentCultureInfo).CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };

            #region Description

            var slideText = new StandardPopup();
            slideText.TextLine1.TextWrapping = TextWrapping.Wrap;
            slideText.TextLine1.FontSize = _fontSize;
            slideText.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideText.TextLine1, slideText, Title + "_Description"));

            // Slides are shown in the order they are added; the first slide hides Previous because
            // nothing comes before it.
            Slides.Add(new WizardSlide
            {
                Slide = slideText,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            #endregion

            #region Set Current 0%&100%

            var slideSetFirstCurrent = new StandardWriteParamPopup();
            slideSetFirstCurrent.TextBlock.FontSize = _fontSize;
            slideSetFirstCurrent.TextLine1.FontSize = _fontSize;
            slideSetFirstCurrent.StepTitle.FontSize = _fontSize;

            slideSetFirstCurrent.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetFirstCurrent.TextBlock, slideSetFirstCurrent, Title + "_0_PercentOfRange"));
            slideSetFirstCurrent.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetFirstCurrent.TextLine1, slideSetFirstCurrent, "SetMeasuredValue"));
            slideSetFirstCurrent.StepTitle.Visibility = Visibility.Visible;
            slideSetFirstCurrent.StepTitle.TextWrapping = TextWrapping.Wrap;
            slideSetFirstCurrent.StepTitle.TextAlignment = TextAlignment.Center;
            slideSetFirstCurrent.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetFirstCurrent.StepTitle, slideSetFirstCurrent, Title + "_StepTitle"));

            slideSetFirstCurrent.SetBtn.Visibility = Visibility.Visible;

            // One Binding instance serves all three entry text boxes. The PropertyChanged trigger
            // pushes every keystroke into ParamValue, whose setter re-evaluates the Set buttons at
            // once.
            var param = new Binding("ParamValue")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = this
            };

            slideSetFirstCurrent.TextBoxL1.SetBinding(TextBox.TextProperty, param);

            // Loading this slide selects measurement index 0 and resets the entry and the Next
            // gate.
            slideSetFirstCurrent.Loaded += FirstCurrentSlideLoaded;

            // Set is enabled only while CanExecute accepts the current ParamValue, so
            // SetMeasuredCurrent parses only text that FloatValidation has passed.
            _executeCmd = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideSetFirstCurrent.SetBtn.Command = _executeCmd;
            // Next stays disabled until SetMeasuredCurrent sets _canGoNext, so the slide cannot be
            // left without recording a value.
            _setCurrentDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = slideSetFirstCurrent,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            #endregion

            #region Set Current Middle

            var slideSetSecondCurrent = new StandardWriteParamPopup();
            slideSetSecondCurrent.TextBlock.FontSize = _fontSize;
            slideSetSecondCurrent.TextLine1.FontSize = _fontSize;
            slideSetSecondCurrent.StepTitle.FontSize = _fontSize;

            slideSetSecondCurrent.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetSecondCurrent.TextBlock, slideSetSecondCurrent, Title + "_50_PercentOfRange"));
            slideSetSecondCurrent.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetSecondCurrent.TextLine1, slideSetSecondCurrent, "SetMeasuredValue"));
            slideSetSecondCurrent.StepTitle.Visibility = Visibility.Visible;
            slideSetSecondCurrent.StepTitle.TextWrapping = TextWrapping.Wrap;
            slideSetSecondCurrent.StepTitle.TextAlignment = TextAlignment.Center;
            slideSetSecondCurrent.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetSecondCurrent.StepTitle, slideSetSecondCurrent, Title + "_StepTitle"));

            slideSetSecondCurrent.SetBtn.Visibility = Visibility.Visible;
            slideSetSecondCurrent.TextBoxL1.SetBinding(TextBox.TextProperty, param);

            // Index 1, the middle point whose expected value is 12 mA, is selected when this slide
            // loads.
            slideSetSecondCurrent.Loaded += SecondCurrentSlideLoaded;

            _executeCmd1 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideSetSecondCurrent.SetBtn.Command = _executeCmd1;
            _setCurrentDone1 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = slideSetSecondCurrent,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone1,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            #endregion

            #region Set Current High

            var slideSetThirdCurrent = new StandardWriteParamPopup();
            slideSetThirdCurrent.TextBlock.FontSize = _fontSize;
            slideSetThirdCurrent.TextLine1.FontSize = _fontSize;
            slideSetThirdCurrent.StepTitle.FontSize = _fontSize;

            slideSetThirdCurrent.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetThirdCurrent.TextBlock, slideSetThirdCurrent, Title + "_100_PercentOfRange"));
            slideSetThirdCurrent.TextLine1.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetThirdCurrent.TextLine1, slideSetThirdCurrent, "SetMeasuredValue"));
            slideSetThirdCurrent.StepTitle.Visibility = Visibility.Visible;
            slideSetThirdCurrent.StepTitle.TextWrapping = TextWrapping.Wrap;
            slideSetThirdCurrent.StepTitle.TextAlignment = TextAlignment.Center;
            slideSetThirdCurrent.StepTitle.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideSetThirdCurrent.StepTitle, slideSetThirdCurrent, Title + "_StepTitle"));

            slideSetThirdCurrent.SetBtn.Visibility = Visibility.Visible;
            slideSetThirdCurrent.TextBoxL1.SetBinding(TextBox.TextProperty, param);

            // Index 2, whose expected value is 20 mA, is selected when this slide loads.
            slideSetThirdCurrent.Loaded += ThirdCurrentSlideLoaded;

            _executeCmd2 = new CommandHandler<object>(SetMeasuredCurrent, CanExecute);
            slideSetThirdCurrent.SetBtn.Command = _executeCmd2;
            _setCurrentDone2 = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(new WizardSlide
            {
                Slide = slideSetThirdCurrent,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _setCurrentDone2,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });


            #endregion

            #region ResultTable

            // The result slide is kept in a field because Execute compares it with the current
            // popup content and GenerateResult reads its text.
            slideResult = new ResultTablePopup();

            slideResult.TextLine3Left.Visibility = Visibility.Visible;
            slideResult.TextLine3Right.Visibility = Visibility.Visible;

            slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleLeft, slideResult, Title + "_Result_TitleL"));
            slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(slideResult.TextTitleRight, slideResult, Title + "_Result_TitleR"));

            // Row texts and the success or fail message are filled when this slide loads, not in
            // the constructor, because they depend on the values entered.
            slideResult.Loaded += ResultSlideLoaded;
            
            // Previous is hidden here, so once the results are shown the user can only finish with
            // Done, which runs Execute.
            Slides.Add(new WizardSlide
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
            #endregion
        }

        /// <summary>
        /// Builds the stored test result from the texts already on the result slide.
        /// ResultSlideLoaded must therefore have run first; Execute ensures this by calling this
        /// method only while that slide is displayed.
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            var ret = new SingleSilTestResultModel();

            ret.TestName = WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", Title));
            // The test passes only if all three measurements are within tolerance; any single miss
            // makes the whole test Negative.
            var r = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result ? "Positive" : "Negative";
            ret.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", r));

            // The header reuses the translated success or fail message that ResultSlideLoaded
            // bound to TextBlock.
            ret.CommentTable.CommentHeader = slideResult.TextBlock.Text;
            // The first row holds the column titles, and the next three rows hold entered and
            // expected values in slide order.
            ret.CommentTable.Rows.Add(new ResultRow()
                {ColumnLeft = slideResult.TextTitleLeft.Text, ColumnRight = slideResult.TextTitleRight.Text});
            ret.CommentTable.Rows.Add(new ResultRow()
                {ColumnLeft = slideResult.TextLine1Left.Text, ColumnRight = slideResult.TextLine1Right.Text});
            ret.CommentTable.Rows.Add(new ResultRow()
                {ColumnLeft = slideResult.TextLine2Left.Text, ColumnRight = slideResult.TextLine2Right.Text});
            ret.CommentTable.Rows.Add(new ResultRow()
                {ColumnLeft = slideResult.TextLine3Left.Text, ColumnRight = slideResult.TextLine3Right.Text});
            
            return ret;
        }

        /// <summary>
        /// Records the typed value for the slide selected by _measureCounter. It formats both
        /// values for display, decides pass or fail, and unlocks Next.
        /// </summary>
        private void SetMeasuredCurrent(object obj)
        {
            // The wizard's progress indicator is hidden, because the comparison finishes
            // immediately.
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
            // Parsing uses the current culture, matching the culture CanExecute validated against.
            ResultValues[_measureCounter].LeftDouble = Convert.ToDouble(ParamValue, _cultureInfo);

            // Both sides are shown with three decimals in the current culture. For example, 4.031
            // is shown as "4.031 mA", or "4,031 mA" under a comma culture.
            ResultValues[_measureCounter].Left = ResultValues[_measureCounter].LeftDouble.ToString("F3", _cultureInfo) + " mA";
            ResultValues[_measureCounter].Right = ResultValues[_measureCounter].RightDouble.ToString("F3", _cultureInfo) + " mA";

            // The difference is rounded to three decimals before the strict comparison. Example:
            // entering 4.031 against 4 gives 0.031, which passes, while 4.05 gives 0.05, which
            // fails.
            ResultValues[_measureCounter].Result = Math.Round(Math.Abs(ResultValues[_measureCounter].LeftDouble - ResultValues[_measureCounter].RightDouble), 3) < Tolerance;

            // The flag is shared, so all three Next commands are refreshed; only the one on the
            // visible slide matters.
            _canGoNext = true;
            _setCurrentDone.RaiseCanExecuteChanged();
            _setCurrentDone1.RaiseCanExecuteChanged();
            _setCurrentDone2.RaiseCanExecuteChanged();
        }

        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, _cultureInfo);
        }

        #region Binding

        /// <summary>
        /// Backing field shared by all three entry slides; each slide's Loaded handler clears it.
        /// </summary>
        private string _paramValue;

        public string ParamValue
        {
            get { return _paramValue; }
            set
            {
                // All three Set commands are refreshed because they share this one value and the
                // same CanExecute check.
                SetProperty(ref _paramValue, value);
                _executeCmd.RaiseCanExecuteChanged();
                _executeCmd1.RaiseCanExecuteChanged();
                _executeCmd2.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region VarDefinition

        ResultTablePopup slideResult;
        /// <summary>
        /// One item per entry slide, indexed by _measureCounter. RightDouble is the fixed expected
        /// value; Left, Right and Result are filled by SetMeasuredCurrent.
        /// </summary>
        ObservableCollection<ResultItem> ResultValues = new ObservableCollection<ResultItem>
        {
            new ResultItem { RightDouble = 4 },
            new ResultItem { RightDouble = 12 },
            new ResultItem { RightDouble = 20 }
        };
        CommandHandler<object> _executeCmd;
        CommandHandler<object> _executeCmd1;
        CommandHandler<object> _executeCmd2;
        CommandHandler<object> _setCurrentDone;
        CommandHandler<object> _setCurrentDone1;
        CommandHandler<object> _setCurrentDone2;
        readonly double _fontSize = 14;
        /// <summary>
        /// Updated on culture change; used for validation, parsing and formatting.
        /// </summary>
        CultureInfo _cultureInfo;
        /// <summary>
        /// Cleared when any entry slide loads and set after a successful Set.
        /// </summary>
        bool _canGoNext;
        /// <summary>
        /// Index into ResultValues for the currently shown entry slide, from 0 to 2.
        /// </summary>
        int _measureCounter;
        /// <summary>
        /// The f suffix makes the float nearest to 0.032 the limit, widened to double.
        /// </summary>
        const double Tolerance = 0.032f;

        #endregion

        /// <summary>
        /// Points the wizard's close button at Execute, so closing takes the same path as Done.
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }

        /// <summary>
        /// Parameterless form for CommandHandler, which takes an Action.
        /// </summary>
        private void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Sends the result request only when the result slide is the content on display. Closing
        /// from any other slide passes an empty list to ExecuteAndClose, so no test status is sent.
        /// </summary>
        private void Execute(object arg)
        {
            var msg = new FdtList<DtmRequestMessage>();
            if (slideResult == WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                var resultRequest = new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result,
                    ResultTable = GenerateResult()
                };
                msg.Add(resultRequest);
            }
            WizardScenarios.ExecuteAndClose(msg);
        }

        /// <summary>
        /// Re-entering this slide through Previous also clears the entry and locks Next, so the
        /// value must be set again before moving on.
        /// </summary>
        private void FirstCurrentSlideLoaded(object sender, RoutedEventArgs e)
        {
            _measureCounter = 0;
            ParamValue = "";
            _canGoNext = false;
            _setCurrentDone.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same reset as the first slide, for index 1 and its own Next command.
        /// </summary>
        private void SecondCurrentSlideLoaded(object sender, RoutedEventArgs e)
        {
            _measureCounter = 1;
            ParamValue = "";
            _canGoNext = false;
            _setCurrentDone1.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same reset as the first slide, for index 2 and its own Next command.
        /// </summary>
        private void ThirdCurrentSlideLoaded(object sender, RoutedEventArgs e)
        {
            _measureCounter = 2;
            ParamValue = "";
            _canGoNext = false;
            _setCurrentDone2.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies the three recorded rows onto the result slide and picks the success or fail
        /// message.
        /// </summary>
        private void ResultSlideLoaded(object sender, RoutedEventArgs e)
        {
            // Hiding the close button leaves Done as the only way out of this slide.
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

            // This uses the same all-three rule as GenerateResult and Execute, so the message
            // shown, the stored status and the sent status agree.
            if (ResultValues[0].Result && ResultValues[1].Result && ResultValues[2].Result)
                slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                    GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultSuccess"));
            else
                slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                    GenerateTranslationBindingSource(slideResult.TextBlock, slideResult, Title + "_ResultFail"));
        }
    }
}
