/*
 * Backs a device page of basic measurement settings. It keeps chosen parameters refreshed from the
 * device while the page is shown and sends single-coil writes on command. CreateControlData
 * registers the fixed controls by parameter id, and the getters look them up by that id. On the
 * first load with a known device revision, extra empty-pipe and aggressive-measuring controls are
 * added, but only if that revision offers them. A one-shot timer starts on load, each tick reads
 * the controls marked as refreshing, and the response handler rearms the timer only while the page
 * is still loaded. Offline data update events reload values from the cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Mappings;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class BasicParametersViewModel : PageViewModel
    {
        /// <summary>
        /// One-shot timer that stays idle after construction until Change arms it; the instance
        /// also serves as the lock object that guards _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Set once the optional controls have been added, so later loads don't add them again; it
        /// stays false while the revision is unknown, which lets a later load try again.
        /// </summary>
        private bool isParamVersionDone = false;
        private bool _pageLoaded;
        /// <summary>
        /// Delay in milliseconds from the end of one cyclic read to the start of the next.
        /// </summary>
        private int _timerTick = 1000;
        /// <summary>
        /// Shows the aggressive-measuring controls; it becomes Visible only when the device
        /// revision offers them.
        /// </summary>
        private Visibility _visibilityGroup2;
        /// <summary>
        /// Shows the empty-pipe controls, under the same rule as the group above.
        /// </summary>
        private Visibility _visibilityGroup1;
        private ComboBoxControlViewModel _deviceLanguage;
        public BasicParametersViewModel()
            : base()
        {
            // The callback-only Timer constructor leaves the timer disarmed, so no cyclic read
            // runs before the page loads.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
            
            // Both commands are created enabled, and each one sends a fixed coil write.
            QuickEmptyPipeEnableCommand = new CommandHandler(ToggleQuickEmptyPipe, true);
            AggressiveMeasuringCommand = new CommandHandler(ToggleAggressiveMeasuring, true);
        }


        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // Reads every control from the device once before cyclic reading begins.
            RefreshControlData(DataSource.Device);


            // The response handler takes the same lock, so it sees the flag and the arming of the
            // timer together.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
            // Runs after the timer is armed; on its first successful pass it adds controls and
            // then reads the whole page from the device a second time.
            AddAdditionalParams();
        }

        private void AddAdditionalParams()
        {
            if(!isParamVersionDone)
            {
                // Both groups start hidden and are shown only when the checks below add their
                // controls.
                VisibilityGroup2 = Visibility.Collapsed;
                VisibilityGroup1 = Visibility.Collapsed;
                // The owning view model must be an OnlineParameterUiViewModel; otherwise the
                // as-cast yields null and reading DeviceRevision throws.
                var paramVersion = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                // A null revision or "v0.0" counts as unknown: nothing is added and the flag stays
                // false, so the next load tries again.
                if(paramVersion != null && paramVersion.Revision != "v0.0")
                {
                    // The empty-pipe group is added as a whole when this revision has the
                    // threshold parameter; its four controls are then kept in settable properties,
                    // because they aren't registered on every revision.
                    if (VersionDifferences.IsParameterAvailable(paramVersion, ParameterIds.ThresholdEmptyPipeId))
                    {
                        ControlData.Add(new TextBoxControlViewModel(ParameterIds.ThresholdEmptyPipeId, TextBoxType.Float));
                        ControlData.Add(new TextBoxControlViewModel(ParameterIds.BasisEmptyPipeId, TextBoxType.Float));
                        ControlData.Add(new CheckBoxControlViewModel(ParameterIds.QuickEmptyPipeInProgressId));
                        ControlData.Add(new CheckBoxControlViewModel(ParameterIds.QuickEmptyPipeStateId));
                        ThresholdEmptyPipe = GetControlById<TextBoxControlViewModel>(ParameterIds.ThresholdEmptyPipeId);
                        BasisEmptyPipe = GetControlById<TextBoxControlViewModel>(ParameterIds.BasisEmptyPipeId);
                        QuickEmptyPipeInProgress = GetControlById<CheckBoxControlViewModel>(ParameterIds.QuickEmptyPipeInProgressId);
                        QuickEmptyPipeState = GetControlById<CheckBoxControlViewModel>(ParameterIds.QuickEmptyPipeStateId);
                        VisibilityGroup1 = Visibility.Visible;
                    }
                    // The aggressive-measuring pair is added the same way, depending on whether
                    // the in-progress parameter is available.
                    if (VersionDifferences.IsParameterAvailable(paramVersion, ParameterIds.AggressiveMeasuringInProgressId))
                    {
                        ControlData.Add(new CheckBoxControlViewModel(ParameterIds.AggressiveMeasuringInProgressId));
                        ControlData.Add(new CheckBoxControlViewModel(ParameterIds.AggressiveMeasuringStateId));
                        AggressiveMeasuringInProgress = GetControlById<CheckBoxControlViewModel>(ParameterIds.AggressiveMeasuringInProgressId);
                        AggressiveMeasuringState = GetControlById<CheckBoxControlViewModel>(ParameterIds.AggressiveMeasuringStateId);
                        VisibilityGroup2 = Visibility.Visible;
                    }

                    isParamVersionDone = true;
                    // Reads the page again so that the newly added controls get values from the
                    // device.
                    RefreshControlData(DataSource.Device);
                }

            }
        }
        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            // Clearing the flag stops the response handler from rearming; a tick that is already
            // scheduled may still fire once.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        /// <summary>
        /// Each control is keyed by its parameter id, and the getters below look controls up by
        /// that same id, so an id registered here must match its getter.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.ZeroDetectionEnabledId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.ZeroDetectionValueId, TextBoxType.Float));

            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.LowFlowDetectionEnabledId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LowLevelValueId, TextBoxType.Float));

            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.EmptyPipeDetectionEnabledId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.EmptyPipeDetectionValueId, TextBoxType.Integer));


            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.TotalizersUnitId));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FlowUnitId));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FlowSpeedUnitId));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.TotalizersDisplayFormatId));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FlowDisplayFormatId));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FlowSpeedDisplayFormatId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserUnitId, TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserUnitCoefficientUnitId, TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserUnitCoefficientId, TextBoxType.Float));
        }

        public CheckBoxControlViewModel ZeroDetectionEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.ZeroDetectionEnabledId); }
        }

        public TextBoxControlViewModel ZeroDetectionValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.ZeroDetectionValueId); }
        }

        public CheckBoxControlViewModel LowFlowDetectionEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.LowFlowDetectionEnabledId); }
        }

        public TextBoxControlViewModel LowLevelValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.LowLevelValueId); }
        }

        public CheckBoxControlViewModel EmptyPipeDetectionEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.EmptyPipeDetectionEnabledId); }
        }

        public TextBoxControlViewModel EmptyPipeDetectionValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.EmptyPipeDetectionValueId); }
        }

        /// <summary>
        /// Null until AddAdditionalParams adds the empty-pipe controls for a revision that has
        /// them; the next three properties follow the same rule.
        /// </summary>
        public TextBoxControlViewModel ThresholdEmptyPipe
        {
            get;
            set;
        }
        public TextBoxControlViewModel BasisEmptyPipe
        {
            get;
            set;
        }
        public CheckBoxControlViewModel QuickEmptyPipeInProgress
        {
            get;
            set;
        }

        public CheckBoxControlViewModel QuickEmptyPipeState
        {
            get;
            set;
        }


        /// <summary>
        /// Null until the device revision offers aggressive measuring; the same holds for the state
        /// property below.
        /// </summary>
        public CheckBoxControlViewModel AggressiveMeasuringInProgress
        {
            get;
            set;
        }
        public CheckBoxControlViewModel AggressiveMeasuringState
        {
            get;
            set;
        }
        public ComboBoxControlViewModel TotalizersUnit
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.TotalizersUnitId); }
        }

        public ComboBoxControlViewModel FlowUnit
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.FlowUnitId); }
        }

        public ComboBoxControlViewModel FlowSpeedUnit
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.FlowSpeedUnitId); }
        }
        public ComboBoxControlViewModel TotalizersDisplayFormat
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.TotalizersDisplayFormatId); }
        }

        public ComboBoxControlViewModel FlowDisplayFormat
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.FlowDisplayFormatId); }
        }

        public ComboBoxControlViewModel FlowSpeedDisplayFormat
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.FlowSpeedDisplayFormatId); }
        }


        public TextBoxControlViewModel UserUnit
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UserUnitId); }
        }
        public TextBoxControlViewModel UserUnitCoefficient
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UserUnitCoefficientId); }
        }

        public Visibility VisibilityGroup2
        {
            get
            {
                return _visibilityGroup2;
            }
            set
            {
                SetProperty(ref _visibilityGroup2, value, "VisibilityGroup2");
            }
        }
        public Visibility VisibilityGroup1
        {
            get
            {
                return _visibilityGroup1;
            }
            set
            {
                SetProperty(ref _visibilityGroup1, value, "VisibilityGroup1");
            }
        }
        public CommandHandler QuickEmptyPipeEnableCommand
        {
            get;
            set;
        }

        public CommandHandler AggressiveMeasuringCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Each invocation writes true to coil 1041; the current state is not read first.
        /// </summary>
        private void ToggleQuickEmptyPipe() => SendSingleCoil(1041, true);
        private void ToggleAggressiveMeasuring() => SendSingleCoil(1044, true);

        private void SendSingleCoil(ushort address, bool value = true)
        {
            // The request's function name is the BasicFunctions member whose numeric value equals
            // the address; Enum.GetName returns null when no member matches.
            var name = Enum.GetName(typeof(BasicFunctions), address);

            // The single request wraps a Modbus write-single-coil transaction and is sent as a
            // cancellable batch.
            var messages = new FdtList<DtmRequestMessage>
            {
                new ExecuteFunctionRequest(GetInvokeId(), name)
                {
                    ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(address, value)
                }
            };

            SendCancellableRequestMessages(messages);
        }

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Only parameter controls flagged as Refreshing are read; the response handler,
                // not this tick, schedules the next read.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, control =>
                    (control is ParameterControlViewModel) && ((ParameterControlViewModel)control).Refreshing,
                    CyclicReadMessageHandler);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Applies the default handling to the cyclic read results, then rearms the one-shot timer
        /// if the page is still loaded, so reads never overlap. For example, with 1000 ms and a
        /// read that takes 300 ms, reads begin about 1.3 s apart.
        /// </summary>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        protected override void HandleDtmSpecificEvent(Fdt.FdtList<Fdt.Dtm.DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                // Each OfflineDataUpdateMessage in the batch triggers its own reload from the
                // cache.
                if (eventMessage is OfflineDataUpdateMessage) RefreshControlData(DataSource.Cache);
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
            }
            catch (Exception ex)
            {
                LogException("ProcessMessages", ex);
            }

            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
