/*
 * Backs the SIL proof test page. It builds a SilTestViewModel from the fixed TestIds list and
 * registers a snapshot of it with the business logic through a RegSilTestVmRequest. It exposes
 * commands that open a popup per test, a preparation window, a DA_Trim popup and two sensor trim
 * popups. Report generation sends a cancellable GeneratePdfRequest; the GeneratePdfResponse then
 * arrives in ProcessMessage, which opens a preview window and updates the test view model from the
 * returned model. Status updates reach the view model through UpdateSilTestViewModel. Parameters
 * are read once on load and again on offline data update events, with no cyclic polling.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Brasatra.HartDevice.Dtm.Gui.SilTest;
using Brasatra.HartDevice.Dtm.Gui.SilTest.SilReport;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Gui;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using HartUniversalParameterIds = Brasatra.HartUniversal.Dtm.ParameterIds;
using MptParameterIds = Brasatra.MptSpecific.Dtm.ParameterIds;

#endregion

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class MptSilProofTestViewModel : PageViewModel, ISilViewModel
    {
        #region Private Fields
        
        #region SilTestViewModel

        /// <summary>
        /// The position of each id matters. The popup commands use TestIds[1] to TestIds[5], and
        /// report generation uses TestIds[6]. Reordering this array changes which popup each
        /// command opens, and fewer than seven entries makes those index accesses throw.
        /// GenerateSilReport and PreparationTest also index SilTestVM.Tests at 6 and 0.
        /// </summary>
        private readonly string[] TestIds =
        {
            "ReadInfoVerifyConnMpt",
            "MptAOLoopTest",
            "ProcessingTemperatureTest",
            "MptTemperatureTest",
            "MptAlarmModulesTest",
            "SensorDisconnectTest",
            "GenerateSilReport"
        };
        /// <summary>
        /// Set once in CustomInitialize and then read by the commands, the report flow and status
        /// updates. It is normally accessed through SilTestVM for change notification;
        /// UpdateSilTestViewModel writes through the field directly.
        /// </summary>
        private SilTestViewModel _silTestVM;
        private Visibility _input2Visibility;
        #endregion SilTestViewModel
        #endregion

        #region Construction

        /// <summary>
        ///     Constructor
        /// </summary>
        public MptSilProofTestViewModel()
        {
        
        }

        #endregion

        #region Overrides

        /// <summary>
        ///     Is called during PageViewModel initialization
        /// </summary>
        protected override void CustomInitialize()
        {
           RefreshPageSummaryState();
            //Subscribe a specific event even if the DTM UI cache is disabled
            GetDtmUiMessaging().DtmSpecificEventOccured += HandleDtmSpecificEvent;
            //HMI test models        
            SilTestVM = new SilTestViewModel(TestIds);
            // The business logic receives a SilTestModel built from the freshly created view
            // model. Device fields are taken as they are, and each test is mapped field by field
            // into a SingleSilTestModel, in the same order as SilTestVM.Tests.
            SendRequestMessages(new FdtList<DtmRequestMessage>() { new RegSilTestVmRequest(GetInvokeId())
            {
                SilTestVM = new SilTestModel()
                {
                    DeviceRange = SilTestVM.DeviceRange,
                    DeviceSerialNumber = SilTestVM.DeviceSerialNumber,
                    DeviceType = SilTestVM.DeviceType,
                    Tests = SilTestVM.Tests.Select(x => new SingleSilTestModel()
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
            }});
        //End HMI test models
        }


        /// <summary>
        ///     The PageControlLoaded method is called by the view after the page control has been
        ///     loaded and before it's shown
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            //Read all parameters once
            this.RefreshControlData(DataSource.Device);
            // Commands are created here, not in the constructor, so they are null until the page
            // control has loaded.
            this.AOLoopTestCommand = new CommandHandler(this.AOLoopTest, true);
            this.TemperatureTestCommand = new CommandHandler(this.TemperatureTest, true);
            this.ProcessingTemperatureTestCommand = new CommandHandler(this.ProcessingTemperatureTest, true);
            this.AlarmModulesTestCommand = new CommandHandler(this.AlarmModulesTest, true);
            this.SensorDisconnectTestCommand = new CommandHandler(this.SensorDisconnectTest, true);
            this.GenerateSilReportCommand = new CommandHandler(this.GenerateSilReport, true);
            this.PreparationTestCommand = new CommandHandler(this.PreparationTest, true);
            this.DA_TrimCommand = new CommandHandler(this.DA_Trim, true);

            SensorCalibrationInput1Command = new CommandHandler(Input1Calibration, true);
            SensorCalibrationInput2Command = new CommandHandler(Input2Calibration, true);
            
            //Update input visibility
            if (SensorConnections.Value.Value > 2)
            {
                // Shown only when the sensor connections value is above 2, for example 3. That
                // value comes from the SensorConnections control registered in CreateControlData.
                Input2Visibility = Visibility.Visible;
            }
            else
            {
                Input2Visibility = Visibility.Collapsed;
            }
        
        }

        /// <summary>
        /// Opens the same SetSensorTrim popup as the sensor trim page, with the primary variable
        /// and the input 1 trim points. Assumes DtmUiViewModel is an OnlineParameterUiViewModel;
        /// otherwise the as-cast yields null and the call throws.
        /// </summary>
        private void Input1Calibration()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetSensorTrim", new List<string>
            {
                HartUniversalParameterIds.PrimaryVariableId,
                MptParameterIds.SensorLowerTrimPointInput1Id,
                MptParameterIds.SensorUpperTrimPointInput1Id
            });
        }

        /// <summary>
        /// Same popup as Input1Calibration, but with the input 2 trim points.
        /// </summary>
        private void Input2Calibration()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetSensorTrim", new List<string>
            {
                HartUniversalParameterIds.PrimaryVariableId,
                MptParameterIds.SensorLowerTrimPointInput2Id,
                MptParameterIds.SensorUpperTrimPointInput2Id
            });
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
        }

        /// <summary>
        ///     Called when the page is initializing in order to allow the derived
        ///     class to create the control data
        /// </summary>
        protected override void CreateControlData()
        {
            // Only these two controls are registered, so SensorConnections and
            // PrimaryVariableLoopCurrent are the only control properties that can resolve.
            // SensorConnections must exist for the visibility check in PageControlLoaded.
            base.ControlData.Add(new ComboBoxControlViewModel(MptParameterIds.SensorConnectionsId));
            base.ControlData.Add(new TextBoxControlViewModel(HartUniversalParameterIds.PrimaryVariableLoopCurrentId, TextBoxType.Float));
        }

        #endregion

        #region Properties

        public TextBoxControlViewModel PrimaryVariableLoopCurrent
        {
            get { return GetControlById<TextBoxControlViewModel>(HartUniversalParameterIds.PrimaryVariableLoopCurrentId); }
        }

        public CommandHandler SensorCalibrationInput1Command { get; set; }
        public CommandHandler SensorCalibrationInput2Command { get; set; }
        public ComboBoxControlViewModel SensorConnections => GetControlById<ComboBoxControlViewModel>(MptParameterIds.SensorConnectionsId);

       

        #region SilTestViewModel


        public CommandHandler AOLoopTestCommand { get; set; }
        public CommandHandler TemperatureTestCommand { get; set; }
        public CommandHandler ProcessingTemperatureTestCommand { get; set; }
        public CommandHandler AlarmModulesTestCommand { get; set; }
        public CommandHandler SensorDisconnectTestCommand { get; set; }
        public CommandHandler GenerateSilReportCommand { get; set; }
        public CommandHandler PreparationTestCommand { get; set; }
        public CommandHandler DA_TrimCommand { get; set; }

        public SilTestViewModel SilTestVM
        {
            get { return _silTestVM; }
            set { SetProperty(ref _silTestVM, value); }
        }

        public Visibility Input2Visibility
        {
            get { return _input2Visibility; }
            set { SetProperty(ref _input2Visibility, value); }
        }

        #endregion SilTestViewModel
        #endregion

        #region Private Methods


        #region SilTestViewModel

        /// <summary>
        /// Opens the DA_Trim popup with an empty parameter list, so this page hands it no
        /// parameters.
        /// </summary>
        private void DA_Trim()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("DA_Trim", new List<string>
            {
            });
        }

        /// <summary>
        /// Opens the popup named TestIds[1] with no parameters. The next four methods follow the
        /// same pattern with indices 2 to 5.
        /// </summary>
        private void AOLoopTest()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[1], new List<string>
            {
            });
        }

        private void ProcessingTemperatureTest()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[2], new List<string>
            {
            });
        }

        private void TemperatureTest()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[3], new List<string>
            {
            });
        }

        private void AlarmModulesTest()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[4], new List<string>
            {
            });
        }

        private void SensorDisconnectTest()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(TestIds[5], new List<string>
            {
            });
        }


        private void GenerateSilReport()
        {
            // Index 6 is the report entry, matching TestIds[6] used in the request below. It is
            // marked in progress and its done marker hidden until the response updates the model.
            SilTestVM.Tests[6].InProgress = Visibility.Visible;
            SilTestVM.Tests[6].TestDoneVisibility = Visibility.Collapsed;

            // Each test's default empty result is reset to its translated name and a translated
            // NotStarted status before the request goes out.
            foreach (SingleSilTestViewModel singleSilTest in SilTestVM.Tests)
            {
                singleSilTest.DefaultEmptyResult.TestName = base.TranslateToken(new ResourceToken("", singleSilTest.TestName));
                singleSilTest.DefaultEmptyResult.ResultStatus = base.TranslateToken(new ResourceToken("", "NotStarted"));
            }

            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>
            {
                new GeneratePdfRequest(GetInvokeId()) {Id = TestIds[6] }
            };

            // The GeneratePdfResponse comes back through ProcessMessage, which opens the preview
            // and then updates SilTestVM from the returned model.
            SendCancellableRequestMessages(requestMessages);
        }

        /// <summary>
        /// Opens a non-modal window 1000 units wide that shows SilReportPreview. Its view model is
        /// built from the response, the device model resource provider and the culture. The save
        /// button text and window title are translated through this page's resources, and each call
        /// opens a new window.
        /// </summary>
        public void DisplayPdfInNewWindow(GeneratePdfResponse dtmResponseMessage, IResourceProvider deviceModelResourceProvider, CultureInfo currentCulture)
        {
            System.Windows.Window pdfPreviewWindow = new System.Windows.Window { Width = 1000 };
            SilReportPreview view = new SilReportPreview();
            view.SaveBtn.Content = base.TranslateToken(new ResourceToken("", "SaveAsPdf"));
            view.DataContext = new SilReportPreviewViewModel(dtmResponseMessage, deviceModelResourceProvider, currentCulture);
            pdfPreviewWindow.Content = view;
            pdfPreviewWindow.Title = base.TranslateToken(new ResourceToken("", "SilProofTestReport"));
            pdfPreviewWindow.Show();
        }


        private void PreparationTest()
        {
            // Non-modal window for the first test entry. The view model gets the window's Close as
            // CloseAction so it can close the window itself, and each invocation opens another
            // window.
            System.Windows.Window testPrepareWindow = new System.Windows.Window();
            testPrepareWindow.Width = 1400;
            SilPreparation view = new SilPreparation();
            SilPreparationViewModel viewModel = new SilPreparationViewModel(this.DtmUiViewModel, this.SilTestVM.Tests[0]);
            viewModel.CloseAction = new Action(testPrepareWindow.Close);
            view.DataContext = viewModel;
            testPrepareWindow.Content = view;
            testPrepareWindow.Title = base.TranslateToken(new ResourceToken("", "SilPreparationReadMe"));
            testPrepareWindow.Show();
        }

        #endregion SilTestViewModel


        /// <summary>
        ///     Handles a specific event message
        /// </summary>
        /// <param name="eventMessages">The event messages. Several messages could yield in one event</param>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            foreach (DtmEventMessage eventMessage in eventMessages)
            {
                // As on the sensor trim page, each OfflineDataUpdateMessage in the batch triggers
                // a full read from the device.
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    //Update all parameters offline here
                    this.RefreshControlData(DataSource.Device);
                }
            }
        }

        public void UpdateSilTestViewModel(IUpdateSilTestStatusResponse response)
        {
            // Requires the concrete UpdateSilTestStatusResponse. Any other
            // IUpdateSilTestStatusResponse makes the as-cast null, and the member access then
            // throws.
            _silTestVM.Update((response as UpdateSilTestStatusResponse).SingleSilTestModelFromBl);
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                //Open pdf preview window
                if (dtmResponseMessage is GeneratePdfResponse)
                {
                    GeneratePdfResponse generatePdfResponse = dtmResponseMessage as GeneratePdfResponse;

                    // The preview is opened before SilTestVM is updated, so the in-progress state
                    // set in GenerateSilReport is replaced only after the window has been created.
                    DisplayPdfInNewWindow(generatePdfResponse, (DtmUiViewModel as OnlineParameterUiViewModel).DeviceModelResourceProvider,
                    (DtmUiViewModel as OnlineParameterUiViewModel).CurrentCulture);

                    SilTestVM.Update(generatePdfResponse.SingleSilTestModelFromBl);
                }
            }
            catch (Exception ex)
            {
                // Failures while opening the preview or updating the model are logged, not
                // rethrown.
                LogException("ProcessMessages", ex);
            }

            // Sits after the try block, so the base class processes every response, including
            // GeneratePdfResponse and responses whose handling above failed.
            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
