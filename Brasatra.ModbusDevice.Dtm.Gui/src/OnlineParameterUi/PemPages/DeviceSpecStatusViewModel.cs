/*
 * Drives a diagnostics page that shows software and hardware versions, info flags in binary, and
 * eight device status checkboxes. It turns changes in those checkboxes into alarms. A one-shot 10
 * s timer is started at initialization and re-armed after each cyclic read. While the device is
 * not initialized, ticks clear the checkboxes and send a single init request, guarded by
 * _inProgress. ProcessMessage then moves through three steps: the init response records success,
 * the next control-data response clears NotInitialized, and the one after sets _readyToSetValues
 * and seeds alarms. From then on, any visible checkbox that goes from unchecked to checked adds an
 * "H" alarm to the alarm viewer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.PemSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using Fdt.Dtm;
using Fdt;
using SydaRio.DtmManager;
using ParameterExposure = SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using System.Windows;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{


    public class DeviceSpecStatusViewModel : PageViewModel
    {
        /// <summary>
        /// Holds the last seen checked state of one status checkbox, keyed by the control Id. The
        /// alarm handler uses it to raise an alarm only on a false-to-true change.
        /// </summary>
        public class PreviousStatusValues
        {
            public string Id;
            public bool value;

            public PreviousStatusValues(string id, bool value)
            {
                Id = id;
                this.value = value;

            }
        }

        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        private string _initStatus;
        /// <summary>
        /// Copied from the init response's Success flag. While it is true, the next control-data
        /// response clears NotInitialized.
        /// </summary>
        private bool _notInitializedWaitToRefresh = false;
        /// <summary>
        /// Prevents a second init request while one is outstanding; the init response clears it.
        /// </summary>
        private bool _inProgress = false;
        /// <summary>
        /// Stays false until the first control-data response after initialization, so value changes
        /// applied by that response raise no alarms through PropertyChanged.
        /// </summary>
        private bool _readyToSetValues = false;
        List<PreviousStatusValues> _previousStatusValuesList = new List<PreviousStatusValues>();

        /// <summary>
        /// Delay in milliseconds between a completed cyclic read and the next tick.
        /// </summary>
        private int _timerTick = 10000;

        
        private System.Windows.Visibility _tabsVisibility;
        public DeviceSpecStatusViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // Polling starts here at initialization, not when the page control loads;
                // PageControlLoaded only calls the base method.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            // Assigned through the field rather than the setter, so the tabs start collapsed
            // without raising a change notification.
            _tabsVisibility = System.Windows.Visibility.Collapsed;



        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }


        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SoftwareRevisionId,
                TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SoftwareVersionId,
                TextBoxType.FourDecimalPlaces));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.HardwareVersionId,
                TextBoxType.FourDecimalPlaces));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.InfoFlagsId, TextBoxType.Binary));
            

            // The outer loop runs once (i = 0) and the inner one eight times, giving ids
            // Fld_dev_stat0_0 through Fld_dev_stat0_7. These match the eight
            // TransmitterSpecificStatus properties below.
            for (int i = 0; i < 1; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    string id = string.Format("Fld_dev_stat{0}_{1}", i, j);
                    var item = new CheckBoxControlViewModel(id);
                    // Every property change of the checkbox goes to the alarm handler, which
                    // itself ignores changes until initialization is done.
                    item.PropertyChanged += AddAlarmWhenValueChanged;
                    ControlData.Add(item);
                    // Seeded as false, so a box that is already checked when alarms are first
                    // evaluated counts as a new alarm.
                    _previousStatusValuesList.Add(new PreviousStatusValues(id, false));
                }
            }
        }

        public System.Windows.Visibility TabsVisibility
        {
            get { return _tabsVisibility; }
            set { SetProperty(ref _tabsVisibility, value); }
        } 

        public CheckBoxControlViewModel TransmitterSpecificStatus0_0 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_0"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_1 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_1"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_2 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_2"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_3 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_3"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_4 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_4"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_5 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_5"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_6 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_6"); } }
        public CheckBoxControlViewModel TransmitterSpecificStatus0_7 { get { return GetControlById<CheckBoxControlViewModel>("Fld_dev_stat0_7"); } }
        
        

        public string InitStatus
        {
            get { return _initStatus; }
            set { SetProperty(ref _initStatus, value); }
        }

        bool _notInitialized = true;

        public bool NotInitialized
        {
            get { return _notInitialized; }
            set { SetProperty(ref _notInitialized, value); }
        }

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Resets all status checkboxes and asks the device to initialize. If an earlier
                // init reported failure, _inProgress is false again, so the request is resent on
                // the next tick.
                if (NotInitialized && !_inProgress)
                {
                    foreach (ControlViewModel control in ControlData)
                    {
                        if (control is CheckBoxControlViewModel)
                        {
                            (control as CheckBoxControlViewModel).UpdateValue(false);
                        }
                    }

                    // Placeholder text that is replaced by the Status of the init response.
                    InitStatus = "Loading revision from device ...";
                    var messages = new FdtList<DtmRequestMessage>();
                    messages.Add(new InitDiagnosticDeviceRequest(GetInvokeId()));
                    SendCancellableRequestMessages(messages);
                    _inProgress = true;
                }

                // Runs on every tick, before and after initialization, reading from the device
                // only the parameter controls flagged Refreshing.
                RefreshControlData(ParameterExposure.DataSource.Device,
                CancellableUiRequest.Cancellable,
                model =>
                {
                    if (!(model is ParameterControlViewModel)) return false;

                    return ((ParameterControlViewModel)model).Refreshing;
                }, CyclicReadMessageHandler);
            }
            catch (Exception)
            {
                // ignored
                //possible exception if the dtm gets unloaded before the asynchronous call
            }
        }

        /// <summary>
        /// Does nothing until initialization is done and the first values are applied. The event
        /// arguments are not used, so ProcessMessage can call it with null.
        /// </summary>
        private void AddAlarmWhenValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!NotInitialized && _readyToSetValues)
            {
                // The list may stay empty, for example for a hidden box or an unchanged state; it
                // is still passed to the alarm viewer when one exists.
                var newAlarms = new List<Alarm>();
                CheckBoxControlViewModel controlVM = sender as CheckBoxControlViewModel;
                if (controlVM.Visible)
                {
                    // Example: if the stored state is false and the box is now checked, one alarm
                    // is raised. If the stored state is true and the box is still checked, none is
                    // raised. So a status bit that stays set is reported once until it clears.
                    if (controlVM.Value == true && !_previousStatusValuesList.FirstOrDefault(previousStatusItem => previousStatusItem.Id == controlVM.Id).value)
                    {
                        newAlarms.Add(new Alarm()
                        {
                            Time = DateTime.Now,
                            AlarmLevel = "H",
                            AlarmToken = controlVM.Unit,
                            Id = controlVM.Id,
                        });
                    }

                    // The stored state is updated on every event for a visible box, including
                    // unchecking, so checking it again raises a new alarm.
                    PreviousStatusValues previousValue = _previousStatusValuesList.FirstOrDefault(previousStatusItem => previousStatusItem.Id == controlVM.Id);
                    if (previousValue!=null)
                    {
                        previousValue.value = controlVM.Value;
                    }
                    
                }
                (DtmUiViewModel as OnlineParameterUiViewModel).AlarmsViewerViewModel?.AddAlarm(newAlarms);
            }
        }

        /// <summary>
        /// Re-arms the one-shot timer after each cyclic read response, so reads keep a 10 s gap
        /// after each reply.
        /// </summary>
        private void CyclicReadMessageHandler(System.Collections.Generic.IEnumerable<DtmResponseMessage> responseMessages)
        {
            // trigger default handling
            DefaultMessageHandler(responseMessages);

            // rearm the timer
            lock (_cyclicReadTimer)
            {
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            // handle the page specific events
            base.HandleDtmSpecificEvent(eventMessages);
            foreach (var evt in eventMessages)
            {
                if (evt is OfflineDataUpdateMessage)
                {
                    // the event says we should update views with input type offline data
                    // get values from the dtm cache
                    RefreshControlData(ParameterExposure.DataSource.Cache);
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                // Reloads values from the cache, shows the reported status, and records whether
                // initialization succeeded. Clearing _inProgress allows another init request if it
                // failed.
                if (dtmResponseMessage is InitDiagnosticDeviceResponse)
                {
                    RefreshControlData(ParameterExposure.DataSource.Cache);
                    InitStatus = (dtmResponseMessage as InitDiagnosticDeviceResponse).Status;
                    _notInitializedWaitToRefresh = (dtmResponseMessage as InitDiagnosticDeviceResponse).Success;
                    _inProgress = false;
                    return;
                }

                if (dtmResponseMessage is GetControlDataResponse)
                {
                    // While not initialized, the response still passes to base below. It only
                    // flips NotInitialized once init has reported success, so the following
                    // response is the first one to reach the else branch.
                    if (NotInitialized)
                    {
                        if (_notInitializedWaitToRefresh)
                        {
                            NotInitialized = false;
                        }
                    }
                    else
                    {
                        if (!_readyToSetValues)
                        {
                            // Applied before _readyToSetValues is set, so this response's value
                            // changes raise no alarms. The loop then checks every checkbox once
                            // against its stored state, raising alarms for boxes that are already
                            // checked. The return keeps base from processing this message a second
                            // time.
                            base.ProcessMessage(dtmResponseMessage);
                            _readyToSetValues = true;
                            foreach (ControlViewModel control in ControlData)
                            {
                                if (control is CheckBoxControlViewModel)
                                {
                                    AddAlarmWhenValueChanged(control, null);
                                }
                            }
                            return;
                        }
                    }
                }
            }
            catch(Exception e) 
            {
                LogException("ProcessMessages", e);
            }
            // Reached for all other messages, for control-data responses outside the one-time
            // branch, and after a logged exception.
            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
