/*
 * Drives a SIL proof test page. At initialization it builds a SilTestViewModel from the six test
 * ids and registers a snapshot of it through a RegSilTestVmRequest. Each test button opens a popup
 * through the owning OnlineParameterUiViewModel, the preparation button opens a read-me window,
 * and the report button resets the result placeholders and sends a cancellable PDF request. When
 * the GeneratePdfResponse arrives in ProcessMessage, the report opens in a new window and the test
 * view model is updated from the returned model. Status updates from outside arrive through
 * UpdateSilTestViewModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Brasatra.HartDevice.Dtm.Gui.SilTest;
using Brasatra.HartDevice.Dtm.Gui.SilTest.SilReport;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;
using CommandHandler = Brasatra.SharedLib.Dtm.CommandHandler;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class SilProofTestViewModel : PageViewModel, ISilViewModel
    {
        /// <summary>
        /// Backing field of SilTestVM; it is set in CustomInitialize, so UpdateSilTestViewModel
        /// relies on initialization having run first.
        /// </summary>
        private SilTestViewModel _silTestVM;

        public SilProofTestViewModel()
        {
        }

        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();

            this.GetDtmUiMessaging().DtmSpecificEventOccured += this.HandleDtmSpecificEvent;
            // TestIds is a field initializer, so it is already filled when this runs.
            SilTestVM = new SilTestViewModel(TestIds);
            var invokeId = this.GetInvokeId();
            // The request carries a new SilTestModel whose test list is projected field by field
            // from the view model's tests, together with the device range, serial number and type.
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>
            {
                new RegSilTestVmRequest(invokeId)
                {
                    SilTestVM = new SilTestModel
                    {
                        DeviceRange = SilTestVM.DeviceRange,
                        DeviceSerialNumber = SilTestVM.DeviceSerialNumber,
                        DeviceType = SilTestVM.DeviceType,
                        Tests = SilTestVM.Tests.Select(x=>new SingleSilTestModel
                        {
                                DefaultEmptyResult = x.DefaultEmptyResult,
                                InProgress = x.InProgress,
                                ResultTables = x.ResultTables,
                                TestCompleted = x.TestCompleted,
                                TestDoneVisibility = x.TestDoneVisibility,
                                TestFailed = x.TestFailed,
                                TestName = x.TestName,
                                TestStatus = x.TestStatus
                        }).ToList()
                    }
                }};

            // Sent through SendRequestMessages, not the cancellable variant that the report
            // request uses.
            this.SendRequestMessages(requestMessages);
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            this.RefreshControlData();
            // The commands are created anew on every load and replace the handlers from the
            // previous load.
            AOLoopTestCommand = new CommandHandler(AOLoopTest);
            MeasurePressureTestCommand = new CommandHandler(MeasurePressureTest);
            TemperatureTestCommand = new CommandHandler(TemperatureTest);
            AlarmModulesTestCommand = new CommandHandler(AlarmModulesTest);
            GenerateSilReportCommand = new CommandHandler(GenerateSilReport);
            PreparationTestCommand = new CommandHandler(PreparationTest);
            DA_TrimCommand = new CommandHandler(DA_Trim);
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
        }

        protected override void CreateControlData()
        {
            this.ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrimaryVariableLoopCurrentId,
                TextBoxType.Float));
        }

        public void UpdateSilTestViewModel(IUpdateSilTestStatusResponse response)
        {
            // The response must be an UpdateSilTestStatusResponse; the interface value is cast to
            // reach SingleSilTestModelFromBl.
            _silTestVM.Update((response as UpdateSilTestStatusResponse).SingleSilTestModelFromBl);
        }

        #region Properties

        public TextBoxControlViewModel PrimaryVariableLoopCurrent
        {
            get { return this.GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableLoopCurrentId); }
        }

        public CommandHandler AOLoopTestCommand { get; set; }
        public CommandHandler MeasurePressureTestCommand { get; set; }
        public CommandHandler TemperatureTestCommand { get; set; }
        public CommandHandler AlarmModulesTestCommand { get; set; }
        public CommandHandler GenerateSilReportCommand { get; set; }
        public CommandHandler PreparationTestCommand { get; set; }
        public CommandHandler DA_TrimCommand { get; set; }
        public SilTestViewModel SilTestVM
        {
            get => _silTestVM;
            set => SetProperty(ref _silTestVM, value, "SilTestVM");
        }

        #endregion

        #region Templates

        /// <summary>
        /// Six ids at indexes 0 to 5: the handlers below use indexes 1 to 4 as popup ids and index
        /// 5 as the report request id.
        /// </summary>
        private readonly string[] TestIds = { "ReadInfoVerifyConn", "AOLoopTest", "MeasurePressureTest", "TemperatureTest", "AlarmModulesTest", "GenerateSilReport" };

        /// <summary>
        /// Uses a literal popup id that is not one of TestIds.
        /// </summary>
        private void DA_Trim()
        {
            (this.DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("DA_Trim", new List<String>() { } );
        }

        private void AOLoopTest()
        {
            (this.DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[1], new List<string>() { });
        }

        /// <summary>
        /// The only popup here that receives a parameter id in its list, the primary variable.
        /// </summary>
        private void MeasurePressureTest()
        {
            (this.DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[2], new List<string>() { ParameterIds.PrimaryVariableId });
        }

        private void TemperatureTest()
        {
            (this.DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[3], new List<string>() { });
        }

        private void AlarmModulesTest()
        {
            (this.DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[4], new List<string>() { });
        }   

        private void GenerateSilReport()
        {
            // Marks entry 5 of the tests as busy before the request goes out: progress shown, done
            // marker collapsed.
            SilTestVM.Tests[5].InProgress = Visibility.Visible;
            SilTestVM.Tests[5].TestDoneVisibility = Visibility.Collapsed;
            // Each test's placeholder result is reset to its translated test name with the
            // translated status NotStarted.
            foreach (var test in SilTestVM.Tests)
            {
                test.DefaultEmptyResult.TestName = this.TranslateToken(new ResourceToken("", test.TestName));
                test.DefaultEmptyResult.ResultStatus = this.TranslateToken(new ResourceToken("", "NotStarted"));
            }

            var requestMessages = new FdtList<DtmRequestMessage>
            {
                new GeneratePdfRequest(this.GetInvokeId())
                {
                    Id = TestIds[5]
                }
            };

            // The reply comes back as a GeneratePdfResponse and is handled in ProcessMessage.
            this.SendCancellableRequestMessages(requestMessages);
        }

        /// <summary>
        /// Shows the report preview non-modally in a window 1000 wide; the preview view model gets
        /// the response plus the device resource provider and culture.
        /// </summary>
        public void DisplayPdfInNewWindow(GeneratePdfResponse dtmResponseMessage,
            IResourceProvider deviceModelResourceProvider, CultureInfo currentCulture)
        {
            var wnd = new Window
            {
                Width = 1000
            };

            var silTestPreview = new SilReportPreview();
            silTestPreview.SaveBtn.Content = this.TranslateToken(new ResourceToken("", "SaveAsPdf"));
            silTestPreview.DataContext = new SilReportPreviewViewModel(dtmResponseMessage,
                deviceModelResourceProvider, currentCulture);
            wnd.Content = silTestPreview;
            wnd.Title = this.TranslateToken(new ResourceToken("", "SilProofTestReport"));
            wnd.Show();
        }

        private void PreparationTest()
        {
            var wnd = new Window();
            wnd.Width = 1200;
            var prepTestPreview = new SilPreparation();
            // The preparation view model receives the first entry of SilTestVM.Tests.
            var prepViewModel = new SilPreparationViewModel(this.DtmUiViewModel, SilTestVM.Tests[0]);
            // The lambda captures wnd, so the view model can close the window that hosts it.
            prepViewModel.CloseAction = new Action(() => wnd.Close());
            prepTestPreview.DataContext = prepViewModel;
            wnd.Content = prepTestPreview;
            wnd.Title = this.TranslateToken(new ResourceToken("", "SilPreparationReadMe"));
            wnd.Show();
        }

        #endregion

        #region Messages

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    this.RefreshControlData();
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                // Only PDF responses are handled here; every other type goes straight to the base
                // handling.
                if (dtmResponseMessage is GeneratePdfResponse)
                {
                    var pdfResponse = dtmResponseMessage as GeneratePdfResponse;

                    var onlineUiViewModel = this.DtmUiViewModel as OnlineParameterUiViewModel;

                    // The window is shown before SilTestVM is updated from the returned model; if
                    // showing throws, the update is skipped and the exception is logged.
                    this.DisplayPdfInNewWindow(pdfResponse,
                        onlineUiViewModel.DeviceModelResourceProvider, onlineUiViewModel.CurrentCulture);
                    SilTestVM.Update(pdfResponse.SingleSilTestModelFromBl);
                }
            }
            catch (Exception e)
            {
                this.LogException("ProcessMessages", e);
            }

            // Runs for every message, including one whose handling above threw.
            base.ProcessMessage(dtmResponseMessage);
        }

        #endregion
    }
}
