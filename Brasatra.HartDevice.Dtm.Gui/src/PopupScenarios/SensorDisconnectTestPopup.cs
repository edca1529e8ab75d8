using System;
using System.Windows;
using System.Windows.Controls;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    /// <summary>
    /// SIL proof test of a temperature transmitter: the user disconnects the sensor and enters
    /// the loop current then measured; the test passes when it is a failure current (at most
    /// 3.6 mA or at least 21 mA). Like the other SIL tests, Done on the result slide records the
    /// result through UpdateSilTestStatusRequest. No device command is sent.
    /// </summary>
    public class SensorDisconnectTestPopup : HartWizardScenarioModel
    {
        #region Fields

        /// <summary>The highest low failure current, mA.</summary>
        private const double LowAlarmCurrent = 3.6;

        /// <summary>The lowest high failure current, mA.</summary>
        private const double HighAlarmCurrent = 21.0;

        private readonly ResultTablePopup _slideResult;
        private readonly CommandHandler<object> _setCommand;
        private readonly CommandHandler<object> _nextCommand;
        private double _measured;
        private bool _canGoNext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorDisconnectTestPopup"/> class.
        /// </summary>
        /// <param name="wizardScenarios">The wizard scenarios.</param>
        public SensorDisconnectTestPopup(WizardScenarios wizardScenarios) : base(wizardScenarios, "SensorDisconnectTest")
        {
            var slideText = new StandardPopup();
            slideText.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideText.TextLine1, slideText, Title + "_Description"));
            AddSlide(slideText, new CommandHandler<object>(wizardScenarios.GoToNext), null);

            var slideMeasure = new StandardWriteParamPopup();
            slideMeasure.StepTitle.Visibility = Visibility.Visible;
            slideMeasure.StepTitle.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideMeasure.StepTitle, slideMeasure, Title + "_StepTitle"));
            slideMeasure.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideMeasure.TextBlock, slideMeasure, Title + "_Disconnect"));
            slideMeasure.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideMeasure.TextLine1, slideMeasure, "SetMeasuredValue"));
            slideMeasure.TextBoxL1.SetBinding(TextBox.TextProperty, ParamValueBinding());
            slideMeasure.SetBtn.Visibility = Visibility.Visible;
            _setCommand = new CommandHandler<object>(SetMeasuredCurrent, arg => WizardScenarios.FloatValidation(ParamValue, CultureInfo));
            slideMeasure.SetBtn.Command = _setCommand;
            // Next opens only after Set on this visit of the slide.
            slideMeasure.Loaded += (sender, e) =>
            {
                ParamValue = "";
                _canGoNext = false;
                _nextCommand.RaiseCanExecuteChanged();
            };
            _nextCommand = new CommandHandler<object>(wizardScenarios.GoToNext, arg => _canGoNext);
            AddSlide(slideMeasure, _nextCommand, null);

            _slideResult = new ResultTablePopup();
            _slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(_slideResult.TextTitleLeft, _slideResult, Title + "_Result_TitleL"));
            _slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(_slideResult.TextTitleRight, _slideResult, Title + "_Result_TitleR"));
            _slideResult.Loaded += ResultSlideLoaded;
            AddSlide(_slideResult, new CommandHandler<object>(Execute), "Done");
        }

        #endregion

        #region Properties

        private bool Passed => _measured <= LowAlarmCurrent || _measured >= HighAlarmCurrent;

        #endregion

        #region Overrides

        /// <summary>
        /// The value is the measured loop current, mA.
        /// </summary>
        protected override void OnParamValueChanged()
        {
            _setCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Private methods

        private void SetMeasuredCurrent(object arg)
        {
            _measured = Convert.ToDouble(ParamValue, CultureInfo);
            _canGoNext = true;
            _nextCommand.RaiseCanExecuteChanged();
        }

        private void ResultSlideLoaded(object sender, RoutedEventArgs e)
        {
            // Done is the only exit from the result slide, and Done records the result.
            WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
            _slideResult.TextLine1Left.Text = _measured.ToString("F3", CultureInfo) + " mA";
            _slideResult.TextLine1Right.Text = string.Format(CultureInfo, "<= {0:F3} mA | >= {1:F3} mA", LowAlarmCurrent, HighAlarmCurrent);
            _slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                GenerateTranslationBindingSource(_slideResult.TextBlock, _slideResult, Title + (Passed ? "_ResultSuccess" : "_ResultFail")));
        }

        private void Execute(object arg)
        {
            var result = new SingleSilTestResultModel
            {
                TestName = Translate(Title),
                ResultStatus = Translate(Passed ? "Positive" : "Negative")
            };
            result.CommentTable.CommentHeader = _slideResult.TextBlock.Text;
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = _slideResult.TextTitleLeft.Text, ColumnRight = _slideResult.TextTitleRight.Text });
            result.CommentTable.Rows.Add(new ResultRow { ColumnLeft = _slideResult.TextLine1Left.Text, ColumnRight = _slideResult.TextLine1Right.Text });

            WizardScenarios.ExecuteAndClose(new FdtList<DtmRequestMessage>
            {
                new UpdateSilTestStatusRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = Title,
                    TestStatus = Passed,
                    ResultTable = result
                }
            });
        }

        #endregion
    }
}
