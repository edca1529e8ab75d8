/*
 * Shows a device page for the events archive and the measurements archive, built from parameter
 * controls. When the page loads, the controls are first filled from the cache and the Modbus
 * commands are created. A one-shot timer is then armed: each tick reads the refreshing controls
 * from the device, and the response handler arms it again while the page is still loaded. The
 * "clear" commands write a Modbus coil. The archive commands send a read request; ProcessMessage
 * then opens a separate window with the returned items and enables the button again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Flags;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System.Windows;
using System.Linq;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.ModbusDevice.Dtm.Gui.Controls.EventArchive;
using Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class ArchiveViewModel : PageViewModel
    {
        /// <summary>
        /// A one-shot timer that is re-armed after each cyclic response. The object is also used as
        /// the lock that guards _pageLoaded and every Change call on the timer.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Set only once a real device revision has been seen. Until then, each page load checks
        /// the revision again.
        /// </summary>
        private bool isParamVersionDone = false;
        private bool _pageLoaded;
        private Visibility _visibilityParamsG1;
        private Visibility _visibilityParamsG2;
        /// <summary>
        /// Delay between a cyclic response and the next device read. Because the timer is re-armed
        /// only after the response is handled, reads never overlap.
        /// </summary>
        private int _timerTick = 1000; // ms
        private Visibility _eventsLoadingVisibility = Visibility.Hidden;
        private Visibility _measurementLoadingVisibility = Visibility.Hidden;
        private bool _eventsEnabled = false;
        private bool _measurementEnabled = false;

        public ArchiveViewModel()
        {
            // No due time is given, so the timer stays idle until PageControlLoaded arms it.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            // Both archive buttons start enabled. Each one is disabled while its archive request
            // is pending.
            RefreshPageSummaryState();
            EventsEnabled = true;
            MeasurementEnabled = true;
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // The controls are filled from the cache first, so the page shows values before any
            // device read finishes.
            RefreshControlData(DataSource.Cache);

            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // Setting the flag and arming the timer under the same lock keeps an unload that
                // runs at the same time from being missed.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            // This runs after the timer is armed. It may also start a full device read when the
            // revision is known.
            AddAdditionalParams();

            // Each load creates new command objects that replace the previous ones.
            ClearEventsArchiveCommand = new CommandHandler(ClearEventsArchive, true);
            ClearMeasurementsArchiveCommand = new CommandHandler(ClearMeasurementsArchive, true);
            EventsArchiveCommand = new CommandHandler(EventsArchivePopup, true);
            MeasurementsArchiveCommand = new CommandHandler(MeasurementsArchivePopup, true);
        }

        private void AddAdditionalParams()
        {
            // Both parameter groups stay collapsed while the revision is unknown. A null revision,
            // or the value "v0.0", counts as unknown and leaves isParamVersionDone false.
            if (!isParamVersionDone)
            {
                VisibilityParamsG1 = Visibility.Collapsed;
                VisibilityParamsG2 = Visibility.Collapsed;

                var onlineParameterUiViewModel = DtmUiViewModel as OnlineParameterUiViewModel;
                var deviceRevision = onlineParameterUiViewModel.DeviceRevision;

                if (deviceRevision != null && deviceRevision.Revision != "v0.0")
                {
                    var deviceRevisionNumber = deviceRevision.Revision;
                    // A revision that IsLowerThan reports as below v2.8.825 keeps both groups
                    // collapsed. Any other known revision shows them.
                    bool paramsNotAvailable = deviceRevisionNumber.IsLowerThan("v2.8.825");
                    VisibilityParamsG1 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;
                    VisibilityParamsG2 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;

                    isParamVersionDone = true;
                    // This full device read happens once, when the version check first succeeds.
                    RefreshControlData(DataSource.Device);
                }
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // Only the flag is cleared. The cycle already in progress finishes, and
                // CyclicReadMessageHandler then leaves the timer idle.
                _pageLoaded = false;
            }
        }

        // Create the ViewModel which shall be shown by the Parameter name, the Label, the TextBoxType
        protected override void CreateControlData()
        {
            // The id given here is also the key that the accessor properties below use to look up
            // each control. The interval and both record counts are read-only.
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.EventsArchiveEnabledId));
            ControlData.Add(new CheckBoxGroupControlViewModel(ParameterIds.ActiveEventsArchiveId, typeof(EventsArchiveFlags)));
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.ContinuousRecordingOfEventsId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.NumberOfEventsArchiveRecordsId, TextBoxType.ReadOnly));
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.MeasurementsArchiveEnabledId));
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.ContinuousRecordingOfMeasurementsId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.MeasurementsArchiveIntervalId, TextBoxType.ReadOnly));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.NumberOfMeasurementsArchiveRecordsId, TextBoxType.ReadOnly));
        }

        /// <summary>
        /// Each accessor looks up its control by parameter id in ControlData, which
        /// CreateControlData fills.
        /// </summary>
        public CheckBoxControlViewModel EventsArchiveEnabled => GetControlById<CheckBoxControlViewModel>(ParameterIds.EventsArchiveEnabledId);
        public CheckBoxGroupControlViewModel ActiveEventsArchive => GetControlById<CheckBoxGroupControlViewModel>(ParameterIds.ActiveEventsArchiveId);
        public CheckBoxControlViewModel ContinuousRecordingOfEvents => GetControlById<CheckBoxControlViewModel>(ParameterIds.ContinuousRecordingOfEventsId);
        public TextBoxControlViewModel NumberOfEventsArchiveRecords => GetControlById<TextBoxControlViewModel>(ParameterIds.NumberOfEventsArchiveRecordsId);

        public CheckBoxControlViewModel MeasurementsArchiveEnabled => GetControlById<CheckBoxControlViewModel>(ParameterIds.MeasurementsArchiveEnabledId);
        public CheckBoxControlViewModel ContinuousRecordingOfMeasurements => GetControlById<CheckBoxControlViewModel>(ParameterIds.ContinuousRecordingOfMeasurementsId);
        public TextBoxControlViewModel MeasurementsArchiveInterval => GetControlById<TextBoxControlViewModel>(ParameterIds.MeasurementsArchiveIntervalId);
        public TextBoxControlViewModel NumberOfMeasurementsArchiveRecords => GetControlById<TextBoxControlViewModel>(ParameterIds.NumberOfMeasurementsArchiveRecordsId);

        /// <summary>
        /// Both groups are set together in AddAdditionalParams and always receive the same value.
        /// </summary>
        public Visibility VisibilityParamsG1
        {
            get { return _visibilityParamsG1; }
            set { SetProperty(ref _visibilityParamsG1, value); }
        }

        public Visibility VisibilityParamsG2
        {
            get { return _visibilityParamsG2; }
            set { SetProperty(ref _visibilityParamsG2, value); }
        }

        /// <summary>
        /// Made Visible when the events archive request is sent, and Hidden again when its response
        /// is processed.
        /// </summary>
        public Visibility EventsLoadingVisibility
        {
            get { return _eventsLoadingVisibility; }
            set
            {
                SetProperty(ref _eventsLoadingVisibility, value);
            }
        }

        /// <summary>
        /// Bound to the availability of the events archive button. It is false only while an events
        /// archive request is waiting for its response.
        /// </summary>
        public bool EventsEnabled
        {
            get { return _eventsEnabled; }
            set
            {
                SetProperty(ref _eventsEnabled, value);
            }
        }

        public Visibility MeasurementLoadingVisibility
        {
            get { return _measurementLoadingVisibility; }
            set
            {
                SetProperty(ref _measurementLoadingVisibility, value);
            }
        }

        /// <summary>
        /// The same as EventsEnabled, but for the measurements archive request.
        /// </summary>
        public bool MeasurementEnabled
        {
            get { return _measurementEnabled; }
            set
            {
                SetProperty(ref _measurementEnabled, value);
            }
        }


        public CommandHandler ClearEventsArchiveCommand { get; set; }
        public CommandHandler ClearMeasurementsArchiveCommand { get; set; }
        public CommandHandler EventsArchiveCommand { get; set; }
        public CommandHandler MeasurementsArchiveCommand { get; set; }

        private void ClearEventsArchive()
        {
            // Writes true to coil address 1013. The request is wrapped in a named function request
            // so it can be sent through the cancellable request path.
            var modbusWriteSingleCoilRequest = new ModbusWriteSingleCoilRequest(1013, true);
            var executeFunctionRequest = new ExecuteFunctionRequest(GetInvokeId(), nameof(ClearEventsArchive))
            {
                ModbusTransactionRequest = modbusWriteSingleCoilRequest
            };
            var requestMessages = new FdtList<DtmRequestMessage>();
            requestMessages.Add(executeFunctionRequest);

            SendCancellableRequestMessages(requestMessages);
        }

        private void ClearMeasurementsArchive()
        {
            // Works like ClearEventsArchive, but uses coil address 1014.
            var modbusWriteSingleCoilRequest = new ModbusWriteSingleCoilRequest(1014, true);
            var executeFunctionRequest = new ExecuteFunctionRequest(GetInvokeId(), nameof(ClearMeasurementsArchive))
            {
                ModbusTransactionRequest = modbusWriteSingleCoilRequest
            };
            var requestMessages = new FdtList<DtmRequestMessage>();
            requestMessages.Add(executeFunctionRequest);

            SendCancellableRequestMessages(requestMessages);
        }

        private void EventsArchivePopup()
        {
            // The loading indicator is shown and the button disabled before sending.
            // ProcessMessage undoes both when a GetEventArchiveResponse arrives.
            EventsLoadingVisibility = Visibility.Visible;
            EventsEnabled = false;
            var requestMessages = new FdtList<DtmRequestMessage>();
            var getEventArchiveRequest = new GetEventArchiveRequest(GetInvokeId());



            requestMessages.Add(getEventArchiveRequest);

            SendCancellableRequestMessages(requestMessages);
        }

        private void MeasurementsArchivePopup()
        {
            // Works like EventsArchivePopup, but is undone when a GetMeasurementArchiveResponse
            // arrives.
            MeasurementLoadingVisibility = Visibility.Visible;
            MeasurementEnabled = false;

            var requestMessages = new FdtList<DtmRequestMessage>();
            var getMeasurementArchiveRequest = new GetMeasurementArchiveRequest(GetInvokeId());



            requestMessages.Add(getMeasurementArchiveRequest);

            SendCancellableRequestMessages(requestMessages);
        }

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Runs on a timer thread. Only controls that are ParameterControlViewModel
                // instances with Refreshing set are read, and their response goes to
                // CyclicReadMessageHandler, which re-arms the timer.
                RefreshControlData(DataSource.Device,
                    predicate: model => model is ParameterControlViewModel viewModel && viewModel.Refreshing,
                    dtmResponseCallback: CyclicReadMessageHandler);
            }
            catch
            {
                // ignored
            }
        }

        private void CyclicReadMessageHandler(
            IEnumerable<DtmResponseMessage> responseMessages
            )
        {
            // The responses are handled before re-arming, so the next tick starts at least
            // _timerTick ms after this batch is applied.
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                // After an unload, the flag is false, so the one-shot chain ends here.
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            // Every OfflineDataUpdateMessage in the batch causes its own reload from the cache, so
            // a batch with several of them reloads several times.
            foreach (var message in eventMessages)
            {
                if (message is OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Cache);
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {

                if (dtmResponseMessage is GetEventArchiveResponse getArchiveResponse)
                {
                    // The loading state is reset before the window is built. If building the
                    // window throws, the button is still enabled again.
                    EventsLoadingVisibility = Visibility.Hidden;
                    EventsEnabled = true;
                    Window _window = new Window();
                    _window.Width = 1000;
                    var eventArchiveWindow = new EventArchiveWindow();
                    var viewModel = new EventArchiveWindowViewModel(DtmUiViewModel, getArchiveResponse.EventArchiveItems);
                    // Giving the view model the host window's Close method lets the view model
                    // close the window it is shown in.
                    viewModel.CloseAction = _window.Close;
                    eventArchiveWindow.DataContext = viewModel;
                    _window.Content = eventArchiveWindow;
                    _window.Title = TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", "EventArchiveWindow"));
                    // Show is non-modal, so the page stays usable and each response opens its own
                    // window.
                    _window.Show();
                }
                if(dtmResponseMessage is GetMeasurementArchiveResponse getMeasurementResponse)
                {
                    MeasurementLoadingVisibility = Visibility.Hidden;
                    MeasurementEnabled = true;
                    Window _window = new Window(); 
                    _window.Width = 1000;
                    // Each archive item is wrapped in a MeasurementDataObject, and the result is
                    // copied into an array for the window's view model.
                    var DataToDisplay = (getMeasurementResponse.MeasurementArchiveItems).Select(p => new MeasurementDataObject(p)).ToArray();
                    var measurementArchiveWindow = new MeasurementArchiveWindow();
                    var viewModel = new MeasurementArchiveWindowViewModel(DtmUiViewModel, DataToDisplay);
                    viewModel.CloseAction = _window.Close;
                    measurementArchiveWindow.DataContext = viewModel;
                    _window.Content = measurementArchiveWindow;
                    _window.Title = TranslateToken(new SydaRio.DtmManager.Globalization.ResourceToken("", "MeasurementArchiveWindow"));
                    _window.Show();
                }
            }
            catch(Exception ex)
            {
                // Failures while building a window are logged and not rethrown, so the base
                // handling below still runs.
                LogException("ProcessMessages", ex);
            }
                // Every message reaches the base handler, including the two archive responses
                // handled above.
                base.ProcessMessage(dtmResponseMessage);
        }
    }
}
