/*
 * Backs the dosing page by registering the dosing parameters as controls and polling them from the
 * device while the page is shown. It derives a "True"/"False" dosing flag from two of those
 * controls and sends start, stop and reload commands as Modbus coil writes. Polling runs as a
 * chain: loading arms a one-shot timer, each tick asks for a device read of the controls marked
 * Refreshing, and the response handler re-arms the timer only while the page is loaded, so reads
 * never overlap. Two parameter groups become visible only once the parent model reports a usable
 * device revision.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Brasatra.SharedLib.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using System.ComponentModel;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class DosageViewModel : PageViewModel
    {
        /// <summary>
        /// Starts disarmed; this object is also the lock that guards _pageLoaded, because ticks and
        /// responses run off the UI thread.
        /// </summary>
        private readonly System.Threading.Timer _cyclicReadTimer;
        /// <summary>
        /// Milliseconds from one handled response to the next read, so the real period is 1000 ms
        /// plus the time the read takes.
        /// </summary>
        private int _timerTick = 1000;
        /// <summary>
        /// Once set, AddAdditionalParams leaves the group visibility as it is for the rest of this
        /// instance's life.
        /// </summary>
        private bool isParamVersionDone = false;

        /// <summary>
        /// True between PageControlLoaded and PageControlUnloaded; it is checked under the lock
        /// before each re-arm.
        /// </summary>
        private bool _pageLoaded;

        /// <summary>
        /// Visibility of the first revision-dependent group; AddAdditionalParams collapses it until
        /// a revision has been checked.
        /// </summary>
        private Visibility _visibilityParamsG1;
        public Visibility VisibilityParamsG1
        {
            get { return _visibilityParamsG1; }
            set { SetProperty(ref _visibilityParamsG1, value); }
        }

        private Visibility _visibilityParamsG2;
        public Visibility VisibilityParamsG2
        {
            get { return _visibilityParamsG2; }
            set { SetProperty(ref _visibilityParamsG2, value); }
        }

        private string _modbusDosingEnabled;
        public DosageViewModel()
        {
            _cyclicReadTimer = new System.Threading.Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();

            // Both controls feed one handler, so any property change on either recomputes
            // ModbusDosingEnabled; both controls must already exist when this runs.
            DosageEnabled.PropertyChanged += DosageControlModeChanged;
            DosageControlMode.PropertyChanged += DosageControlModeChanged;
        }

        private void DosageControlModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no control-mode value, the previous text is kept, and before the first
            // computation that text is null.
            if(DosageControlMode.Value != null)
            {
                // Gives "True" only when the control mode is 2, dosage is enabled, and neither
                // control is marked Modified. Example: mode 2 and enabled, both as read, gives
                // "True"; if the user changes either control in the UI, its Modified flag makes
                // the result "False".
                ModbusDosingEnabled = (DosageControlMode.Value.Value == 2 && DosageEnabled.Value && !DosageEnabled.Modified && !DosageControlMode.Modified) ? "True" : "False";
            }
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // Reads from the device rather than the cache, so the page opens with live values.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            AddAdditionalParams();

            // Recreated on every load, which replaces the command instances from any earlier load.
            StartDosingCommand = new CommandHandler(StartDosing, true);
            StopDosingCommand = new CommandHandler(StopDosing, true);
            ReloadDosingCommand = new CommandHandler(ReloadDosing, true);
        }

        private void AddAdditionalParams()
        {
            // Runs on each load until a revision other than null or "v0.0" is seen; both groups
            // stay collapsed until then.
            if (!isParamVersionDone)
            {
                VisibilityParamsG1 = Visibility.Collapsed;
                VisibilityParamsG2 = Visibility.Collapsed;
                var deviceRevision = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (deviceRevision != null)
                {
                    if (deviceRevision.Revision != "v0.0")
                    {
                        // Example: if the helper reports "v2.7.0" as lower than "v2.8.825", both
                        // groups stay collapsed and the check is finished; for a revision it does
                        // not report as lower, both groups are shown.
                        bool paramsNotAvailable = DeviceRevisionExtension.IsLowerThan(deviceRevision.Revision, "v2.8.825");
                        VisibilityParamsG1 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;
                        VisibilityParamsG2 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;
                        isParamVersionDone = true;
                        // Reloads cached values after the visibility is settled, so newly shown
                        // controls receive data.
                        RefreshControlData(DataSource.Cache);
                    }
                }
            }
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
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.DosageEnabledId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.Counter1Id, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.Counter2Id, TextBoxType.Integer));
            // The whole flags value is registered as a string text box in addition to the per-bit
            // check boxes below.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DosageFlagsId, TextBoxType.String));
            // Adds one check box per flag bit, with ids "<DosageFlagsId>_0" to "_7". The
            // DosageFlag_0 to DosageFlag_7 getters build the same strings, so changing the format
            // on only one side leaves a getter without a matching control.
            for (int i = 0; i < 8; i++)
            {
                string parameterId = $"{ParameterIds.DosageFlagsId}_{i}";
                ControlData.Add(new CheckBoxControlViewModel(parameterId));
            }
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DosageWorkModeId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DosageControlModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.V1Id, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.V2Id, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.V3Id, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DP1Id, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DP2Id, TextBoxType.Integer));
        }

        #region Control Properties
        /// <summary>
        /// Each getter looks up its control by parameter id on every access instead of caching it;
        /// the ids must match those used in CreateControlData.
        /// </summary>
        public CheckBoxControlViewModel DosageEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.DosageEnabledId); }
        }
        public TextBoxControlViewModel Counter1
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.Counter1Id); }
        }
        public TextBoxControlViewModel Counter2
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.Counter2Id); }
        }
        public ComboBoxControlViewModel DosageWorkMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.DosageWorkModeId); }
        }
        public ComboBoxControlViewModel DosageControlMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.DosageControlModeId); }
        }
        public CheckBoxControlViewModel DosageFlag_0
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{0}"); }
        }
        public CheckBoxControlViewModel DosageFlag_1
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{1}"); }
        }
        public CheckBoxControlViewModel DosageFlag_2
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{2}"); }
        }
        public CheckBoxControlViewModel DosageFlag_3
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{3}"); }
        }
        public CheckBoxControlViewModel DosageFlag_4
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{4}"); }
        }
        public CheckBoxControlViewModel DosageFlag_5
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{5}"); }
        }
        public CheckBoxControlViewModel DosageFlag_6
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{6}"); }
        }
        public CheckBoxControlViewModel DosageFlag_7
        {
            get { return GetControlById<CheckBoxControlViewModel>($"{ParameterIds.DosageFlagsId}_{7}"); }
        }
        public TextBoxControlViewModel V1
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.V1Id); }
        }
        public TextBoxControlViewModel V2
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.V2Id); }
        }
        public TextBoxControlViewModel V3
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.V3Id); }
        }
        public TextBoxControlViewModel DP1
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.DP1Id); }
        }
        public TextBoxControlViewModel DP2
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.DP2Id); }
        }
        #endregion

        /// <summary>
        /// Held as text, not a bool; DosageControlModeChanged is the only code here that sets it.
        /// </summary>
        public string ModbusDosingEnabled
        {
            get { return _modbusDosingEnabled; }
            set { SetProperty(ref _modbusDosingEnabled, value); }
        }

        public CommandHandler StartDosingCommand { get; set; }
        public CommandHandler StopDosingCommand { get; set; }
        public CommandHandler ReloadDosingCommand { get; set; }


        /// <summary>
        /// Sends one cancellable request with a fresh invoke id, carrying a Modbus single-coil
        /// write of true to coil 1037.
        /// </summary>
        private void StartDosing()
        {
            var req = new FdtList<DtmRequestMessage>();
            req.Add(new ExecuteFunctionRequest(GetInvokeId(), "StartDosing") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1037, value: true)});
            SendCancellableRequestMessages(req);
        }

        /// <summary>
        /// Same request shape as StartDosing, but with coil 1038 and its own function name.
        /// </summary>
        private void StopDosing()
        {
            var req = new FdtList<DtmRequestMessage>();
            req.Add(new ExecuteFunctionRequest(GetInvokeId(), "StopDosing") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1038, value: true) });
            SendCancellableRequestMessages(req);
        }

        /// <summary>
        /// Same request shape again, with coil 1039.
        /// </summary>
        private void ReloadDosing()
        {
            var req = new FdtList<DtmRequestMessage>();
            req.Add(new ExecuteFunctionRequest(GetInvokeId(), "ReloadDosing") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1039, value: true) });
            SendCancellableRequestMessages(req);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The filter limits the device read to parameter controls
        /// whose Refreshing flag is set. CyclicReadMessageHandler is passed as the callback, so the
        /// next tick is scheduled from the response. Exceptions are swallowed so that none escapes
        /// the timer callback, where an unhandled exception would end the process.
        /// </summary>
        private void CyclicTimerTick(object state)
        {
            try
            {
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable,
                    model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    CyclicReadMessageHandler);
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            // Response handling runs before the re-arm, so the next read cannot start while this
            // batch is still being applied.
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var dtmEvent in eventMessages)
            {
                // Each OfflineDataUpdateMessage triggers its own cache reload, so a batch holding
                // two such events reloads twice.
                if (dtmEvent is SydaRio.DtmManager.DtmUiMessages.OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Cache);
                }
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
