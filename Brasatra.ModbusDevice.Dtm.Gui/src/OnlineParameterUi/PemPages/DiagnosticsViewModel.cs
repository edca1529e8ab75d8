using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Mappings;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// ViewModel for the diagnostics page. The view is <see cref="DiagnosticsPage"/>.
    /// </summary>
    public class DiagnosticsViewModel : PageViewModel
    {
        #region Fields
        /// <summary>
        /// Timer for cyclic reading of parameters.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// True once AddAdditionalParams has handled a device revision other than "v0.0".
        /// </summary>
        bool isParamVersionDone = false;

        /// <summary>
        /// A flag that is used in the cyclic timer callback to determine whether to trigger the next timer event.
        /// </summary>
        private bool _pageLoaded;

        /// <summary>
        /// Backing field for <see cref="VisibilityParamsG1"/>.
        /// </summary>
        private Visibility _visibilityParamsG1;
        /// <summary>
        /// Backing field for <see cref="VisibilityParamsG2"/>.
        /// </summary>
        private Visibility _visibilityParamsG2;
        /// <summary>
        /// Backing field for <see cref="EnabledDiagnosticsMode"/>.
        /// </summary>
        private bool _enabledDiagnosticsMode;

        /// <summary>
        /// Interval of the cyclic reading in milliseconds.
        /// </summary>
        private int _timerTick = 1000;
        #endregion

        #region Constructor
        /// <summary>
        /// Standard ctor.
        /// </summary>
        public DiagnosticsViewModel()
        {
            // No due time is given, so the timer does not fire until PageControlLoaded calls
            // Change.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called for setting up this view model additionally.
        /// </summary>
        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();

            // Subscribed once per initialization so that a change of Q can reset the mode.
            Q.PropertyChanged += ResetMode;

            // Switching the diagnostics mode stops every test, including the flow stop with its
            // possible 2500 ms wait.
            EnabledDiagnosticsModeCommand = new CommandHandler(() => { DisableAllActiveTests(); }, true);

            // Each test has a start and stop coil pair. Current loop uses 1051/1052, pulse
            // 1053/1054, binary outputs 1055/1056, binary input 1057/1058, flow 1059/1060 and LCD
            // 1049/1050. Every address must be defined in DiagnosticsFunctions because
            // SendSingleCoil looks up its name there.
            StartCurrentLoopTest = new CommandHandler(() => { SendSingleCoil(1051, true); }, true);
            StopCurrentLoopTest = new CommandHandler(() => { SendSingleCoil(1052, true); }, true);

            StartPulseOutputTest = new CommandHandler(() => { SendSingleCoil(1053, true); }, true);
            StopPulseOutputTest = new CommandHandler(() => { SendSingleCoil(1054, true); }, true);

            StartBinaryOutputsTest = new CommandHandler(() => { SendSingleCoil(1055, true); }, true);
            StopBinaryOutputsTest = new CommandHandler(() => { SendSingleCoil(1056, true); }, true);

            StartBinaryInputTest = new CommandHandler(() => { SendSingleCoil(1057, true); }, true);
            StopBinaryInputTest = new CommandHandler(() => { SendSingleCoil(1058, true); }, true);

            StartFlowTest = new CommandHandler(() => { SendSingleCoil(1059, true); }, true);
            StopFlowTest = new CommandHandler(() => { SendSingleCoil(1060, true); }, true);

            StartLcdTest = new CommandHandler(() => { SendSingleCoil(1049, true); }, true);
            StopLcdTest = new CommandHandler(() => { SendSingleCoil(1050, true); }, true);

            ActiveTests.CollectionChanged += ActiveTestsCollectionChanged;
        }

        /// <summary>
        /// This collection contains the state on whether tests are active. 
        /// An index is only true when the user clicked on the start button.
        /// But it could be that his click did not succeed.
        /// </summary>
        public ObservableCollection<bool> ActiveTests { get; set; } = new ObservableCollection<bool> { false, false, false, false, false, false };

        /// <summary>
        /// Event Handler for when the <see cref="ActiveTests"/> collection changed/
        /// </summary>
        /// <param name="sender"><see cref="ObservableCollection{T}"/></param>
        /// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/></param>
        private void ActiveTestsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var old = e.OldItems.SyncRoot; //Due to unused, but mandatory event args
            var newValue = e.NewItems.SyncRoot; //Due to unused, but mandatory event args

            // For an indexer assignment the event is a Replace, and NewStartingIndex is the index
            // that was written.
            var index = e.NewStartingIndex;
            // A false entry means that test was switched off, so only its stop coil is sent and no
            // other test is touched.
            if (ActiveTests[index] == false)
            {
                DisableAllActiveTests(index);
                return;
            }

            // Only one test may run at a time. Every other active test is stopped before the start
            // coil for the new index is sent, so the stop requests are queued ahead of the start.
            for (int i = 0; i < ActiveTests.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }

                if (ActiveTests[i])
                {
                    DisableAllActiveTests(i);
                }
            }

            // The index order of ActiveTests is fixed by this switch and the one in the
            // single-index overload: 0 current loop, 1 pulse output, 2 binary outputs, 3 binary
            // input, 4 flow, 5 LCD. Indices outside 0 to 5 send nothing.
            switch (index)
            {
                case 0:
                    StartCurrentLoopTest.Execute(null);
                    break;
                case 1:
                    StartPulseOutputTest.Execute(null);
                    break;
                case 2:
                    StartBinaryOutputsTest.Execute(null);
                    break;
                case 3:
                    StartBinaryInputTest.Execute(null);
                    break;
                case 4:
                    StartFlowTest.Execute(null);
                    break;
                case 5:
                    StartLcdTest.Execute(null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Right after the flow and q test it is necessary to put the device into normal mode.
        /// It stops everything too.
        /// </summary>
        /// <param name="sender">ViewModelElement</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void ResetMode(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(ParameterIds.QId))
            {
                // When the Q parameter reaches OnlineFileMatch the diagnostics mode flag is
                // cleared, which takes the page out of diagnostics mode.
                if (Q.State == ParameterState.OnlineFileMatch)
                {
                    EnabledDiagnosticsMode = false;
                }
            }
        }

        /// <summary>
        /// Disables all the active Tests at once.
        /// </summary>
        void DisableAllActiveTests()
        {
            for (int i = 0; i < ActiveTests.Count; i++)
            {
                //Flow Tests needs some time, to return to the right state
                if (i == 4)
                {
                    StopFlowTest.Execute(null);
                    // The flow stop is sent on every call, but the 2500 ms wait only happens when
                    // entry 4 was true. Clearing it raises CollectionChanged, which calls the
                    // single-index overload for index 4. When flow was not running, all six stops
                    // go out without waiting.
                    if (ActiveTests[4])
                    {
                        ActiveTests[4] = false;
                    }
                    continue;
                }
                DisableAllActiveTests(i);
            }
        }

        /// <summary>
        /// Disables one active test at a time
        /// </summary>
        /// <param name="index">Index to be set to <see langword="false"/> in <see cref="ActiveTests"/></param>
        void DisableAllActiveTests(int index)
        {
            switch (index)
            {
                case 0:
                    StopCurrentLoopTest.Execute(null);
                    break;
                case 1:
                    StopPulseOutputTest.Execute(null);
                    break;
                case 2:
                    StopBinaryOutputsTest.Execute(null);
                    break;
                case 3:
                    StopBinaryInputTest.Execute(null);
                    break;
                case 4:
                    StopFlowTest.Execute(null);
                    // Blocks the calling thread for 2500 ms after the flow stop is sent, so the
                    // flow test has time to return to its state before the next request. Any path
                    // that clears ActiveTests[4] lands here through the change handler, including
                    // the page unload.
                    Thread.Sleep(2500);
                    break;
                case 5:
                    StopLcdTest.Execute(null);
                    break;
                default:
                    break;
            }
            // Clearing the entry raises CollectionChanged again. That call sees false and
            // re-enters this method for the same index, and this check ends the chain because the
            // value is already false.
            if (ActiveTests[index])
            {
                ActiveTests[index] = false;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Called when the <see cref="PageControl"/> is loaded.
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            //Read all data
            RefreshControlData(DataSource.Device);

            //Start cyclic reading
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // With a period of Timeout.Infinite the timer fires once. It is re-armed only in
                // CyclicReadMessageHandler after a response arrives, so reads never overlap. The
                // 1000 ms interval runs from the previous response, not at a fixed rate.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
            AddAdditionalParams();
        }

        /// <summary>
        /// Adds additional parameters to this dtmUI based on PEM-Versions.
        /// This location is set to reflect the number of params visually at the start of the page.
        /// </summary>
        void AddAdditionalParams()
        {
            //Only add controls once after the frame handshake
            if (isParamVersionDone) { return; }

            //Collapse all items for cases where handshake failed
            VisibilityParamsG1 = Visibility.Collapsed;
            VisibilityParamsG2 = Visibility.Collapsed;

            // A missing revision or "v0.0" is treated as a failed handshake. isParamVersionDone
            // stays false, so the next page load tries again and both groups stay collapsed
            // meanwhile.
            if ((DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision is DeviceRevision pemVersion && pemVersion.Revision != "v0.0")
            {
                if (VersionDifferences.IsParameterAvailable(pemVersion, ParameterIds.PwmFillTestId))
                {
                    // PwmFillTest and CurrentLoopValue stay null unless the device revision
                    // supports their parameter. Group 1 and group 2 become visible only in that
                    // case.
                    ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmFillTestId, TextBoxType.TwoDigit));
                    PwmFillTest = GetControlById<TextBoxControlViewModel>(ParameterIds.PwmFillTestId);
                    VisibilityParamsG1 = Visibility.Visible;
                }

                if (VersionDifferences.IsParameterAvailable(pemVersion, ParameterIds.CurrentLoopValueId))
                {
                    ControlData.Add(new TextBoxControlViewModel(ParameterIds.CurrentLoopValueId, TextBoxType.ReadOnly));
                    CurrentLoopValue = GetControlById<TextBoxControlViewModel>(ParameterIds.CurrentLoopValueId);
                    VisibilityParamsG2 = Visibility.Visible;
                }
                // Set only after a real revision was processed, so the optional controls are added
                // to ControlData at most once.
                isParamVersionDone = true;
                //So the display is refreshed
                RefreshControlData(DataSource.Device);
            }
        }

        /// <summary>
        /// Called when the <see cref="PageControl"/> is left.
        /// </summary>
        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // A tick already scheduled can still fire once after this. Its response will not
                // re-arm the timer.
                _pageLoaded = false;
            }

            // Leaving the page stops all tests and clears the mode. This can block for 2500 ms
            // when the flow test was active.
            DisableAllActiveTests();

            EnabledDiagnosticsMode = false;
        }
        #endregion

        #region Controls
        /// <summary>
        /// Create items for the hyperlinks, if there is no access to device.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QId, TextBoxType.ReadOnly));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LoopCurrentTestId, TextBoxType.ReadOnly));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PulseOutputModeTestId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PulseWidthTestId, TextBoxType.TwoDigit));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PulseOutputPolarityTestId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmFrequencyTestId, TextBoxType.ReadOnly));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PwmOutputPolarityTestId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Output1StateId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Output2StateId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.InputStateId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FlowTestId, TextBoxType.ReadOnly));
        }

        /// <summary>
        /// The Q 
        /// </summary>
        public TextBoxControlViewModel Q => GetControlById<TextBoxControlViewModel>(ParameterIds.QId);

        /// <summary>
        /// The loop current
        /// </summary>
        public TextBoxControlViewModel LoopCurrent => GetControlById<TextBoxControlViewModel>(ParameterIds.LoopCurrentTestId);

        /// <summary>
        /// The current loop 
        /// </summary>
        public TextBoxControlViewModel CurrentLoopValue { get; set; }

        /// <summary>
        /// The pulse output mode test
        /// </summary>
        public ComboBoxControlViewModel PulseOutputModeTest => GetControlById<ComboBoxControlViewModel>(ParameterIds.PulseOutputModeTestId);

        /// <summary>
        /// The pulse width test
        /// </summary>
        public TextBoxControlViewModel PulseWidthTest => GetControlById<TextBoxControlViewModel>(ParameterIds.PulseWidthTestId);

        /// <summary>
        /// The pulse output polarity test
        /// </summary>
        public ComboBoxControlViewModel PulseOutputPolarityTest => GetControlById<ComboBoxControlViewModel>(ParameterIds.PulseOutputPolarityTestId);

        /// <summary>
        /// The PWM fill test
        /// </summary>
        public TextBoxControlViewModel PwmFillTest { get; set; }

        /// <summary>
        /// The PWM frequency test
        /// </summary>
        public TextBoxControlViewModel PwmFrequencyTest => GetControlById<TextBoxControlViewModel>(ParameterIds.PwmFrequencyTestId);

        /// <summary>
        /// The PWM output polarity test
        /// </summary>
        public ComboBoxControlViewModel PwmOutputPolarityTest => GetControlById<ComboBoxControlViewModel>(ParameterIds.PwmOutputPolarityTestId);

        /// <summary>
        /// The table output1 state
        /// </summary>
        public ComboBoxControlViewModel Output1State => GetControlById<ComboBoxControlViewModel>(ParameterIds.Output1StateId);

        /// <summary>
        /// The table output2 state
        /// </summary>
        public ComboBoxControlViewModel Output2State => GetControlById<ComboBoxControlViewModel>(ParameterIds.Output2StateId);

        /// <summary>
        /// The input state
        /// </summary>
        public ComboBoxControlViewModel InputState => GetControlById<ComboBoxControlViewModel>(ParameterIds.InputStateId);

        /// <summary>
        /// The flow test
        /// </summary>
        public TextBoxControlViewModel FlowTest => GetControlById<TextBoxControlViewModel>(ParameterIds.FlowTestId);

        /// <summary>
        /// <see cref="Visibility"/> Collection for parameter group 1
        /// </summary>
        public Visibility VisibilityParamsG1
        {
            get { return _visibilityParamsG1; }
            set { SetProperty(ref _visibilityParamsG1, value); }
        }

        /// <summary>
        /// <see cref="Visibility"/> Collection for parameter group 2
        /// </summary>
        public Visibility VisibilityParamsG2
        {
            get { return _visibilityParamsG2; }
            set { SetProperty(ref _visibilityParamsG2, value); }
        }

        /// <summary>
        /// Secures the Mode to the point of pressing the button on this page.
        /// Until then, only <see cref="OnlineParameterUiViewModel"/>.<see cref="OnlineParameterUiViewModel.ApplyChanges"/> can modify the Mode.
        /// </summary>
        public bool EnabledDiagnosticsMode
        {
            get { return _enabledDiagnosticsMode; }
            set { SetProperty(ref _enabledDiagnosticsMode, value); }
        }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="EnabledDiagnosticsMode"/>
        /// </summary>
        public CommandHandler EnabledDiagnosticsModeCommand { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartCurrentLoopTestFunction"/>
        /// </summary>
        public CommandHandler StartCurrentLoopTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopCurrentLoopTestFunction"/>
        /// </summary>
        public CommandHandler StopCurrentLoopTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartPulseOutputTestFunction"/>
        /// </summary>
        public CommandHandler StartPulseOutputTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopPulseOutputTestFunction"/>
        /// </summary>
        public CommandHandler StopPulseOutputTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartBinaryOutputsTestFunction"/>
        /// </summary>
        public CommandHandler StartBinaryOutputsTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopBinaryOutputsTestFunction"/>
        /// </summary>
        public CommandHandler StopBinaryOutputsTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartBinaryInputTestFunction"/>
        /// </summary>
        public CommandHandler StartBinaryInputTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopBinaryInputTestFunction"/>
        /// </summary>
        public CommandHandler StopBinaryInputTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartFlowTestFunction"/>
        /// </summary>
        public CommandHandler StartFlowTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopFlowTestFunction"/>
        /// </summary>
        public CommandHandler StopFlowTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StartLcdTestFunction"/>
        /// </summary>
        public CommandHandler StartLcdTest { get; set; }

        /// <summary>
        /// <see cref="CommandHandler"/> used by the view as a <see cref="OnlineParameterUiViewModel.StopLcdTestFunction"/>
        /// </summary>
        public CommandHandler StopLcdTest { get; set; }

        /// <summary>
        /// Sends a <see cref="ExecuteFunctionRequest"/> to the device.
        /// </summary>
        /// <param name="address">The coil address, a value of <see cref="DiagnosticsFunctions"/></param>
        /// <param name="value">If false, the coil is not set. </param>
        void SendSingleCoil(ushort address, bool value = true)
        {
            bool displayRequestLog = true;
            // Enum.GetName returns null for an address that is not a defined DiagnosticsFunctions
            // value, and StartsWith would then throw NullReferenceException. The name is also the
            // function name sent in the request.
            var enumname = Enum.GetName(typeof(DiagnosticsFunctions), address);

            // Requests whose DiagnosticsFunctions name starts with "Stop" are sent with DisplayLog
            // false. Start requests are logged and stop requests are not.
            if (enumname.StartsWith("Stop"))
            {
                displayRequestLog = false;
            }

            //Execute the button action with the current mode
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>
                {
                    new ExecuteFunctionRequest(GetInvokeId(), enumname) {ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(address, value), DisplayLog = displayRequestLog}
                };
            SendCancellableRequestMessages(requestMessages);
        }
        #endregion

        #region Timer

        /// <summary>
        /// Gets called whenever the cyclic timer ticks.
        /// </summary>
        /// <param name="state"></param>
        private void CyclicTimerTick(object state)
        {
            // If RefreshControlData throws, CyclicReadMessageHandler never runs and the timer is
            // not re-armed. Cyclic reading then stays stopped until the next PageControlLoaded.
            try
            {
                //It is possible the timer was not disposed prior the dtmUI close.
                RefreshControlData(DataSource.Device, SydaRio.DtmManager.DtmUiMessages.CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch (Exception)
            {
                //This dtmUI got closed while the timer was still ticking.
                //One reason is that the message requesting the values got cancelled. In this case the exception is CommunicationFailureExceptions.DtmUiMessageCancelledException.
            }
        }

        /// <summary>
        /// Contains the next steps after reading the cyclic parameter values.
        /// </summary>
        /// <param name="responseMessages">List of <see cref="DtmResponseMessage"/>.</param>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            //Restart cyclic timer
            lock (_cyclicReadTimer)
            {
                // The flag and the re-arm share the lock with PageControlUnloaded. A response that
                // arrives after the unload therefore does not start another cycle.
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Handles events.
        /// </summary>
        /// <param name="eventMessages"><see cref="FdtList{T}"/> of <see cref="DtmEventMessage"/>.</param>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            // Call base function to get the default behavior.
            base.HandleDtmSpecificEvent(eventMessages);

            // Handle DtmEventMessageTypes that are not handled by base function.
            foreach (var eventMessage in eventMessages)
            {
                if (eventMessage is SydaRio.DtmManager.DtmUiMessages.OfflineDataUpdateMessage)
                {
                    // An offline data update refreshes the controls from the parameter set, not
                    // from the device.
                    RefreshControlData(DataSource.Cache);
                }
            }
        }
        #endregion

        #region Messages

        /// <summary>
        /// This function handles one message.
        /// </summary>
        /// <param name="dtmResponseMessage">The <see cref="DtmResponseMessage"/>.</param>
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            // Pass message to the default message handler.
            base.ProcessMessage(dtmResponseMessage);
        }

        #endregion
    }
}
