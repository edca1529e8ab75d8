/*
 * Runs a three-slide wizard: an intro text, a slide that sends command 189 with a fixed payload in
 * a repeated loop, and a result slide that sends command 1 and shows a pass/fail status. Slide 2's
 * Loaded handler resets the shared flags ResultValues[0].Result and _canGoNext and sends the
 * request. Device answers come back through ExecutionResponseAction, which sets those flags and
 * re-enables Next through _executeTestDone. The Done button on the result slide calls
 * Execute(object), which reports the test status built by GenerateResult and then closes the
 * wizard.
 */
namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    using Brasatra.HartDevice.Dtm.Shared.SilTest;
    using Brasatra.HartUniversal.Dtm.Commands;
    using Brasatra.SharedLib.Dtm;
    using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
    using Brasatra.SharedLib.Dtm.PopupScenarios;
    using Fdt;
    using Fdt.Dtm;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Wizard control
    /// </summary>
    public class MptAlarmModulesTestPopup : WizardScenarioModel
    {
        /// <summary>
        /// The slide 2
        /// </summary>
        private StandardPopup slide2;

        /// <summary>
        /// Result slide; its displayed texts are read back by GenerateResult, and Execute compares
        /// it with the shown content to decide whether to report.
        /// </summary>
        private ResultTablePopup slideResult;

        /// <summary>
        /// The values
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues = new ObservableCollection<ResultItem>() { new ResultItem() };

        /// <summary>
        /// Test button click
        /// </summary>
        private CommandHandler<object> _executeTestDone;

        // Size of the message text
        private double fontSize = 14;

        /// <summary>
        /// The culture information
        /// </summary>
        private CultureInfo cultureInfo;

        // Go next
        private bool _canGoNext;

        /// <summary>
        /// The tolerance
        /// </summary>
        private const double Tolerance = 5.0;

        /// <summary>
        /// The basic title
        /// </summary>
        private string basicTitle = "AlarmModulesTest";

        /// <summary>
        /// Initializes a new instance of the <see cref="MptAlarmModulesTestPopup"/> class.
        /// </summary>
        /// <param name="wizardScenarios">The wizard scenarios.</param>
        public MptAlarmModulesTestPopup(WizardScenarios wizardScenarios)
        {
            this.Title = "MptAlarmModulesTest";
            this.WizardScenarios = wizardScenarios;

            var dtmVM = this.WizardScenarios.GetDtmUiViewModel();

            // Get Culture Information
            this.cultureInfo = dtmVM.CurrentCulture;
            // Keeps cultureInfo current and asks the popup view model to reload its values, so
            // translated texts follow a culture change made while the wizard is open.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                this.cultureInfo = dtmVM.CurrentCulture;
                this.WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
            };

            var slide1 = new StandardPopup();
            slide1.TextLine1.TextWrapping = TextWrapping.Wrap;

            slide1.TextLine1.FontSize = this.fontSize;
            // The description key is built from Title, so changing Title also changes the resource
            // looked up here.
            slide1.TextLine1.SetBinding(TextBlock.TextProperty,
                this.GenerateTranslationBindingSource(slide1.TextLine1, slide1, this.Title + "_Description"));

            this.Slides.Add(new WizardSlide
            {
                Slide = slide1,

                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,

                PreviousBtnVisible = Visibility.Collapsed,
                PreviousBtnEnabled = false,

                NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            // Slide 2
            this.slide2 = new StandardPopup();
            this.slide2.TextLine1.TextWrapping = TextWrapping.Wrap;

            this.slide2.TextLine1.FontSize = this.fontSize;
            // The handler runs whenever the slide fires Loaded, so each visit resets the outcome
            // and sends the command again rather than reusing an earlier answer.
            this.slide2.Loaded += (sender, e) =>
            {
                this.slide2.TextLine1.SetBinding(TextBlock.TextProperty,
                this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.basicTitle + "_Executing"));

                // Set single test as unfinished
                this._canGoNext = false;
                // Clears any result from an earlier visit before the new request goes out; only a
                // later response for command 189 sets it again.
                this.ResultValues[0].Result = false;
                // Makes the Next button re-query CanGoNext, which now returns false until a
                // command 189 response arrives.
                _executeTestDone.RaiseCanExecuteChanged();

                this.WriteToDacForSpecificAmountOfTime();
            };

            // Created before any slide can load, so the Loaded handler above never sees it null;
            // its CanExecute is CanGoNext, which reads _canGoNext.
            this._executeTestDone = new CommandHandler<object>(wizardScenarios.GoToNext, this.CanGoNext);

            this.Slides.Add(new WizardSlide
            {
                Slide = this.slide2,

                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,

                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,

                NextBtn = this._executeTestDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            // Result
            this.slideResult = new ResultTablePopup();

            // Original design compatibility
            this.slideResult.TextLine2Left.Visibility = Visibility.Collapsed;
            this.slideResult.TextLine2Right.Visibility = Visibility.Collapsed;

            // Updated design loaded by binding
            this.slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty,
                this.GenerateTranslationBindingSource(this.slideResult.TextTitleRight, this.slideResult, "Status"));
            this.slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty,
                this.GenerateTranslationBindingSource(this.slideResult.TextTitleLeft, this.slideResult, "Test"));
            this.slideResult.TextLine1Left.SetBinding(TextBlock.TextProperty,
                this.GenerateTranslationBindingSource(this.slideResult.TextLine1Left, this.slideResult, this.basicTitle + "_endlessLoop"));
            // All result-slide work is deferred to Loaded so it runs when the user actually
            // reaches this slide.
            this.slideResult.Loaded += (sender, e) =>
            {
                // Hides Close so the user leaves through Done, which is the path that reports the
                // status.
                WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;

                this.slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                    this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.basicTitle + "_ResponseWaiting"));

                // The answer to this request only changes the header text, through case 1 in
                // ExecutionResponseAction; it never changes ResultValues[0].Result.
                this.ConnectionBackTest();

                // The status reflects the flag as set by the slide 2 response, read when Loaded
                // fires; e.g. a code -1 answer to 189 gives "Positive", code 0 gives "Negative".
                this.slideResult.TextLine1Right.SetBinding(TextBlock.TextProperty,
                    this.GenerateTranslationBindingSource(this.slideResult.TextLine1Left, this.slideResult,
                    this.ResultValues[0].Result ? "Positive" : "Negative"));
            };

            this.Slides.Add(new WizardSlide
            {
                Slide = this.slideResult,

                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,

                NextBtnContent = "Done",
                PreviousBtnVisible = Visibility.Hidden,
                PreviousBtnEnabled = true,

                NextBtn = new CommandHandler<object>(this.Execute),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });
        }

        /// <summary>
        /// Generates the result.
        /// </summary>
        /// <returns></returns>
        private SingleSilTestResultModel GenerateResult()
        {
            var result = new SingleSilTestResultModel();

            // The test name is the translated Title token, not the raw Title that Execute sends as
            // TestName.
            result.TestName = this.WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", this.Title));
            string translateResult = ResultValues[0].Result ? "Positive" : "Negative";
            result.ResultStatus = this.WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", translateResult));
            // Header and row are copied from the texts currently on screen, so they hold whatever
            // the bindings resolved to when Done is pressed, such as the "_ResponseCorrect" text
            // after a code 0 answer to command 1.
            result.CommentTable.CommentHeader = this.slideResult.TextBlock.Text;
            result.CommentTable.Rows.Add(new ResultRow()
            {
                ColumnLeft = this.slideResult.TextLine1Left.Text,
                ColumnRight = this.slideResult.TextLine1Right.Text
            });

            return result;
        }

        /// <summary>
        /// Writes to the dac for specific amount of time.
        /// </summary>
        private void WriteToDacForSpecificAmountOfTime()
        {
            byte[] data = new byte[] { 0, 34, 68, 102, 136, 0, 1 };

            // Shows the progress indicator; ExecutionResponseAction collapses it when any response
            // arrives.
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            FdtList<DtmRequestMessage> messages = new FdtList<DtmRequestMessage>();

            Shared.DtmUiMessage.ExecuteCommandRequest message = new Shared.DtmUiMessage.ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            message.PopupTitleToken = this.WizardScenarios.WizardPopupViewModel.PopupTitleToken;
            message.CommandId = 189;
            message.CommunicationData = data;
            message.DisplayAlarm = false;

            // Sets the request's loop property to 5000, so the command is repeated rather than
            // sent once.
            message.ExecuteInMilisecondsLoop = 5000;

            messages.Add(message);

            // Returns without waiting; the outcome arrives later through ExecutionResponseAction
            // with cmd 189.
            this.WizardScenarios.Execute(messages);
        }

        /// <summary>
        /// Checks the connection back.
        /// </summary>
        private void ConnectionBackTest()
        {
            // Display progress Image
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            FdtList<DtmRequestMessage> messages = new FdtList<DtmRequestMessage>();
            Shared.DtmUiMessage.ExecuteCommandRequest message = new Shared.DtmUiMessage.ExecuteCommandRequest(
                WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            message.PopupTitleToken = this.WizardScenarios.WizardPopupViewModel.PopupTitleToken;
            // Command 1 is sent without payload; its response chooses the result slide's header
            // text.
            message.CommandId = 1;
            message.DisplayAlarm = false;
            
            messages.Add(message);

            this.WizardScenarios.Execute(messages);
        }

        /// <summary>
        /// Determines whether this instance [can go next] the specified argument.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        private bool CanGoNext(object arg)
        {
            // Read by the Next command of slide 2; false between sending command 189 and receiving
            // its response.
            return this._canGoNext;
        }

        /// <summary>
        /// Invoked when CommandResponseReceived event received
        /// </summary>
        /// <param name="cmd">Command number executed</param>
        /// <param name="code">Response code</param>
        /// <param name="resposneBuffer">Response buffer</param>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            // Clears the previous device message and progress indicator first, so each response
            // starts from a blank state.
            this.WizardScenarios.WizardPopupViewModel.DeviceResponse = string.Empty;
            this.WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            // A null code fails this test and also the code == -1 test below, so a null response
            // to 189 ends up with DeviceResponse text.
            if (code == 0)
            {
                switch (cmd)
                {
                    case 1:
                        this.slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                            this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.basicTitle + "_ResponseCorrect"));
                        return;

                    case 189:
                        // A zero code for command 189 records the test as not passed, though the
                        // user may still move on.
                        ResultValues[0].Result = false;
                        this._canGoNext = true;
                        // Re-enables Next on slide 2 now that _canGoNext is true.
                        this._executeTestDone.RaiseCanExecuteChanged();

                        this.slide2.TextLine1.SetBinding(TextBlock.TextProperty,
                           this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.basicTitle + "_EndStatus"));
                        return;
                }

                // Zero-code answers to any other command only clear the progress and message
                // state.
                return;
            }

            switch (cmd)
            {
                case 189:
                    // Any non-zero answer to 189 also ends the wait, so the user is never stuck on
                    // slide 2 once a response arrives.
                    this._canGoNext = true;
                    this._executeTestDone.RaiseCanExecuteChanged();

                    this.slide2.TextLine1.SetBinding(TextBlock.TextProperty,
                       this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.basicTitle + "_EndStatus"));

                    // Only code -1 marks the test as passed; other codes leave Result false and
                    // show the translated response text instead.
                    if (code == -1)
                    {
                        ResultValues[0].Result = true;
                        return;
                    }

                    this.WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode(code,
                        Resources.ResoureceTranslator.GetGuiResourceProvider());
                    return;

                // A non-zero code for command 1 shows the failure header; the pass/fail status is
                // left as it was.
                case 1:
                    // Connection broken
                    this.slideResult.TextBlock.SetBinding(TextBlock.TextProperty,
                       this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.basicTitle + "_ResponseFailed"));
                    return;
            }

            // Reached for commands other than 1 and 189 with a non-zero or null code.
            this.WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode(code,
                Resources.ResoureceTranslator.GetGuiResourceProvider());
        }

        // Execute close app call
        private void Execute()
        {
            this.Execute(null);
        }

        /// <summary>
        /// Executes the end action
        /// </summary>
        /// <param name="arg">The argument.</param>
        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> messages = new FdtList<DtmRequestMessage>();

            // The status is reported only when the result slide is the displayed content;
            // otherwise the wizard closes with an empty message list.
            if (this.slideResult == this.WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                var message = new Shared.DtmUiMessage.UpdateSilTestStatusRequest(
                    this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());

                message.TestName = this.Title;
                // TestStatus is the same flag that selected "Positive" or "Negative" on the result
                // slide.
                message.TestStatus = this.ResultValues[0].Result;
                message.ResultTable = this.GenerateResult();

                messages.Add(message);
            }

            // Sends the collected messages, possibly none, and closes the wizard in one call.
            this.WizardScenarios.ExecuteAndClose(messages);
        }
    }
}
