/*
 * Runs a three-step wizard that sends a revision-specific command to a HART device, then checks
 * that the device still answers, and stores the outcome as a SIL test result. The first slide
 * shows a description chosen by the device revision. Loading the second slide sends the command
 * chosen by RevDifferencesAlarmsTest, and Next stays blocked until ExecutionResponseAction sees a
 * reply to command 201 or 252. Loading the result slide sends command 1 and shows the verdict, and
 * Done posts an UpdateSilTestStatusRequest built by GenerateResult before closing. The verdict
 * lives in ResultValues[0] and is written by the Loaded handlers and by the response handler, so
 * it depends on the order in which slides load and replies arrive.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Brasatra.HartDevice.Dtm.Gui.OnlineUi;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    /// <summary>
    /// The constructor builds all three slides. WizardScenarios handles navigation and sends the
    /// requests, and every device reply comes back through ExecutionResponseAction.
    /// </summary>
    public class AlarmModulesTestPopup : WizardScenarioModel
    {
        private Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls.StandardPopup slide2;
        private ResultTablePopup slideResult;
        /// <summary>
        /// This collection has a single element, and index 0 holds the test verdict. The result
        /// slide, GenerateResult and Execute all read it, and it starts as a default ResultItem.
        /// </summary>
        private ObservableCollection<ResultItem> ResultValues = new ObservableCollection<ResultItem>() { new ResultItem() };

        /// <summary>
        /// This is the Next command of the second slide, and its CanExecute is CanGoNext. Every
        /// change to _canGoNext must therefore be followed by RaiseCanExecuteChanged, or the button
        /// keeps its old state.
        /// </summary>
        private CommandHandler<object> _executeTestDone;
        private double fontSize = 14;
        private System.Globalization.CultureInfo cultureInfo;
        /// <summary>
        /// It is false while the command is outstanding, and any reply to command 201 or 252 sets
        /// it to true.
        /// </summary>
        private bool _canGoNext;

        private const double Tolerance = 5;

        public AlarmModulesTestPopup(WizardScenarios wizardScenarios)
        {
            this.Title = "AlarmModulesTest";
            this.WizardScenarios = wizardScenarios;
            IDtmUiViewModel dtmVM = WizardScenarios.GetDtmUiViewModel();
            // The culture is captured here, and the handler below refreshes it and reloads popup
            // values whenever the view model reports a change.
            cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
            ((ICurrentCultureInfo)dtmVM).CurrentCultureChanged += delegate (object sender, EventArgs e)
            {
                this.cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
                this.WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
            };
            // This picks the command, payload and first-slide token from the device CPU revision.
            // It must run before slide1 is built, because slide1 reads Step1DescToken.
            this.RevisionDifferences = new RevDifferencesAlarmsTest((dtmVM as OnlineParameterUiViewModel).DeviceCpuRevision, this.Title);

            StandardPopup slide1 = new StandardPopup();
            slide1.TextLine1.TextWrapping = TextWrapping.Wrap;
            slide1.TextLine1.FontSize = fontSize;
            slide1.TextLine1.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(slide1.TextLine1, slide1, RevisionDifferences.Step1DescToken));

            // The first slide only moves forward, and its Previous button is collapsed and
            // disabled.
            this.Slides.Add(new WizardSlide()
            {
                Slide = slide1,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Collapsed,
                PreviousBtnEnabled = false,
                NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });

            this.slide2 = new StandardPopup();
            this.slide2.TextLine1.TextWrapping = TextWrapping.Wrap;
            this.slide2.TextLine1.FontSize = fontSize;
            // Each time the second slide loads, the verdict is reset to false and Next is disabled
            // before the command is sent. Going back and forward therefore reruns the test from a
            // clean state.
            this.slide2.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                this.slide2.TextLine1.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.Title + "_Executing"));

                this._canGoNext = false;
                this.ResultValues[0].Result = false;
                this._executeTestDone.RaiseCanExecuteChanged();

                WriteToDacForSpecificAmountOfTime();

            };

            // This is assigned after the Loaded handler is attached but before the slide can load,
            // and that handler calls RaiseCanExecuteChanged on it.
            _executeTestDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            this.Slides.Add(new WizardSlide()
            {
                Slide = slide2,
                NextBtnVisible = Visibility.Visible,
                NextBtnEnabled = true,
                PreviousBtnVisible = Visibility.Visible,
                PreviousBtnEnabled = true,
                NextBtn = _executeTestDone,
                PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
            });


            this.slideResult = new ResultTablePopup();

            this.slideResult.TextLine2Left.Visibility = Visibility.Collapsed;
            this.slideResult.TextLine2Right.Visibility = Visibility.Collapsed;
            this.slideResult.TextTitleRight.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextTitleRight, this.slideResult, "Status"));
            this.slideResult.TextTitleLeft.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextTitleLeft, this.slideResult, "Test"));

            this.slideResult.TextLine1Left.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextLine1Left, this.slideResult, this.Title + "_endlessLoop"));

            // On entry the close button is hidden, so the wizard ends through Done. A waiting text
            // is shown and command 1 is sent, and the status cell is then bound from the verdict
            // as it stands at that moment.
            this.slideResult.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                this.WizardScenarios.WizardPopupViewModel.CloseBtnVisible = Visibility.Hidden;
                this.slideResult.TextBlock.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.Title + "_ResponseWaiting"));

                this.ConnectionBackTest();

                slideResult.TextLine1Right.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideResult.TextLine1Left, slideResult, this.ResultValues[0].Result ? "Positive" : "Negative"));
            };

            // Done runs Execute, which reports the result and closes the wizard; Previous is
            // hidden on this slide.
            this.Slides.Add(new WizardSlide()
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
        /// This builds the record that Execute stores. It holds the translated test name, a
        /// Positive or Negative status taken from ResultValues[0], the result slide's header text,
        /// and one row copied from the slide's first-line cells. It reflects whatever those
        /// bindings show when Done is pressed.
        /// </summary>
        private SingleSilTestResultModel GenerateResult()
        {
            SingleSilTestResultModel result = new SingleSilTestResultModel();
            result.TestName = this.WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", this.Title));
            string translateToken = this.ResultValues[0].Result ? "Positive" : "Negative";
            result.ResultStatus = WizardScenarios.WizardPopupViewModel.TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", translateToken));
            result.CommentTable.CommentHeader = this.slideResult.TextBlock.Text;
            ResultRow row = new ResultRow();
            row.ColumnLeft = this.slideResult.TextLine1Left.Text; ;
            row.ColumnRight = this.slideResult.TextLine1Right.Text;
            result.CommentTable.Rows.Add(row);

            return result;
        }

        RevDifferencesAlarmsTest RevisionDifferences;

        /// <summary>
        /// This shows the progress indicator and sends one request carrying the revision-specific
        /// command and payload, with a 5000 ms loop value and DisplayAlarm false.
        /// ExecutionResponseAction hides the indicator when a reply arrives.
        /// </summary>
        private void WriteToDacForSpecificAmountOfTime()
        {

            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            FdtList<DtmRequestMessage> result = new FdtList<DtmRequestMessage>();
            ExecuteCommandRequest reqestPriT = new ExecuteCommandRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = RevisionDifferences.HartCommand,
                CommunicationData = RevisionDifferences.CommandData,
                DisplayAlarm = false,
                ExecuteInMilisecondsLoop = 5000,
            };
            result.Add(reqestPriT);
            this.WizardScenarios.Execute(result);
        }

        /// <summary>
        /// This sends command 1 with no data and with DisplayAlarm false, to see whether the device
        /// answers on the result slide.
        /// </summary>
        private void ConnectionBackTest()
        {

            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            FdtList<DtmRequestMessage> result = new FdtList<DtmRequestMessage>();
            ExecuteCommandRequest reqestPriT = new ExecuteCommandRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = (byte)1,
                DisplayAlarm = false

            };
            result.Add(reqestPriT);
            this.WizardScenarios.Execute(result);
        }

        private bool CanGoNext(object arg)
        {
            return this._canGoNext;
        }

        /// <summary>
        /// This handles every reply. It first clears the device response text and hides the
        /// progress indicator, then branches on code: 0 goes to the success branch, and anything
        /// else, null included, goes to the failure branch.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            this.WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            this.WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;

            if (code == 0)
            {
                switch (cmd)
                {
                    case 1:
                        slideResult.TextBlock.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.Title + "_ResponseCorrect"));

                        break;
                    // A reply with code 0 to the looping command leaves the verdict false. Next is
                    // enabled and the end-status text replaces the executing text.
                    case 201:
                    case 252:
                        this.ResultValues[0].Result = false;

                        this._canGoNext = true;
                        this._executeTestDone.RaiseCanExecuteChanged();
                        this.slide2.TextLine1.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.Title + "_EndStatus"));

                        break;
                }
            }
            else
            {
                switch (cmd)
                {

                    // A non-zero or missing code also ends the wait on the second slide and shows
                    // the end-status text.
                    case 201:
                    case 252:
                        this._canGoNext = true;
                        this._executeTestDone.RaiseCanExecuteChanged();

                        this.slide2.TextLine1.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slide2.TextLine1, this.slide2, this.Title + "_EndStatus"));


                        // Only a missing code or -1 turns the verdict true. For example, null
                        // leads to Positive on the result slide, while code 5 keeps it Negative
                        // and shows the translated text for response 5.
                        if (code == -1 || code==null)
                        {
                            this.ResultValues[0].Result = true;
                        }
                        else if (code == -2)
                        {
                            // Code -2 is displayed using the text for response code -1, and the
                            // verdict stays false.
                            this.WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, -1,
                                ResoureceTranslator.GetGuiResourceProvider(""));
                        }
                        else
                        {
                            this.WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code,
                                ResoureceTranslator.GetGuiResourceProvider(""));
                        }

                        break;
                    // When command 1 fails, the verdict is forced false and the status cell is
                    // rebound to Negative, which overrides what the Loaded handler bound.
                    case 1:
                        this.slideResult.TextBlock.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextBlock, this.slideResult, this.Title + "_ResponseFailed"));
                        ResultValues[0].Result = false;
                        this.slideResult.TextLine1Right.SetBinding(TextBlock.TextProperty, this.GenerateTranslationBindingSource(this.slideResult.TextLine1Right, this.slideResult, "Negative"));
                        break;
                    // For any other command, a failed reply only shows its translated response
                    // text.
                    default:
                        this.WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code,
                            ResoureceTranslator.GetGuiResourceProvider(""));
                        break;
                }
            }
        }

        private void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// The result is reported only when Done is pressed while the result slide is the main
        /// content. Otherwise an empty list is passed, and the wizard still closes.
        /// </summary>
        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> result = new FdtList<DtmRequestMessage>();

            if (this.slideResult == this.WizardScenarios.WizardPopupViewModel.MainPopupContent)
            {
                UpdateSilTestStatusRequest updateSilTestRequestMessage = new UpdateSilTestStatusRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    TestName = this.Title,
                    TestStatus = this.ResultValues[0].Result,
                    ResultTable = this.GenerateResult()
                };
                result.Add(updateSilTestRequestMessage);
            }
            this.WizardScenarios.ExecuteAndClose(result);
        }
    }

    /// <summary>
    /// This holds the revision-dependent values for the test: the command id, its data bytes, and
    /// the resource token for the first slide's text.
    /// </summary>
    class RevDifferencesAlarmsTest
    {
        public string Step1DescToken;
        public byte HartCommand;
        public byte[] CommandData;

        public RevDifferencesAlarmsTest(Revision revision, string title)
        {

            byte[] arr112 = new byte[] { 0x00, 0xff, 0x00, 0xff, 0x00, 0x00 };
            // Revision 22 or higher, and exactly revision 21, both use command 201 with the
            // six-byte payload and differ only in the description token. Any other revision falls
            // through to command 252.
            if (revision.EquelOrHiger(Constants.Revision22))
            {
                this.HartCommand = 201;
                CommandData = arr112;
                this.Step1DescToken = title + "_Description_v22";
            }
            else if (revision.Equals(Constants.Revision21))
            {
                this.HartCommand = 201;
                CommandData = arr112;
                this.Step1DescToken = title + "_Description";
            }
            else
            {
                HartCommand = 252;
                ushort value = 0xFFFF;
                // BitConverter gives {0xFF, 0xFF} for 0xFFFF, and swapping leaves that unchanged.
                // The data is therefore two 0xFF bytes whatever the machine's byte order.
                CommandData = Conversion.SwapBytes(BitConverter.GetBytes(value));
                this.Step1DescToken = title + "_Description";
            }
        }

    }




}
