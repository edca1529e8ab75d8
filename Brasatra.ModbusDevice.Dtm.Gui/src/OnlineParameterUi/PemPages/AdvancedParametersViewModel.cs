/*
 * Backs a page of online device parameters: it creates controls for a fixed list of parameter ids
 * and reads them all from the device when the page loads. While the page stays loaded, it re-reads
 * about once a second only the controls marked as refreshing. Each cyclic read is armed as a
 * one-shot timer and is rearmed only after its responses are handled, so the next read never
 * starts before the last one answers. Once the device revision is known, one of two pipe parameter
 * controls is added, chosen by version. The two visibility properties show the group that matches
 * that control.
 */
namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using Brasatra.ModbusDevice.Dtm.Shared;
    using Fdt;
    using Fdt.Dtm;
    using Brasatra.PemSpecific.Dtm;
    using Fdt.Datatypes;
    using SydaRio.DtmManager.DtmUiMessages;
    using SydaRio.DtmManager.Gui.ViewModel;
    using SydaRio.DtmManager.ParameterExposure;
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Axes;
    using OxyPlot.Series;

    public class AdvancedParametersViewModel : PageViewModel
    {
        /// <summary>
        /// One-shot timer. It is created without a due time, so it stays idle until
        /// PageControlLoaded arms it. It also serves as the lock object that guards _pageLoaded and
        /// its own rearming.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Delay in milliseconds between the handling of one cyclic read's responses and the start
        /// of the next read.
        /// </summary>
        private int _timerTick = 1000;

        /// <summary>
        /// Becomes true once the revision-dependent control has been added, so later page loads do
        /// not add it a second time.
        /// </summary>
        private bool isParamVersionDone = false;
        private bool _pageLoaded;
        private Visibility _visibilityParamsG1;
        private Visibility _visibilityParamsG2;

        public AdvancedParametersViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        /// <summary>
        /// At initialization only the page summary state is refreshed; device reads wait until the
        /// page control is loaded.
        /// </summary>
        protected override void CustomInitialize() 
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            // A full read of every control runs first; after that the timer only re-reads controls
            // that are refreshing.
            RefreshControlData(DataSource.Device);
            // The flag and the timer change together under the lock, so a response handler on
            // another thread sees a consistent state when it decides whether to rearm.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            AddAdditionalParams();
        }

        private void AddAdditionalParams()
        {
            // If the revision is still null or reads "v0.0", the flag stays false and the check is
            // tried again on the next page load.
            if (!isParamVersionDone)
            {
                VisibilityParamsG1 = Visibility.Collapsed;
                VisibilityParamsG2 = Visibility.Collapsed;

                DeviceRevision deviceRevision = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (deviceRevision != null)
                {
                    if (deviceRevision.Revision != "v0.0")
                    {
                        // Exactly one pipe parameter is added. The old id is used when the
                        // revision supports it, otherwise the new id. Each choice makes its own
                        // visibility group visible.
                        if (VersionDifferences.IsParameterAvailable(deviceRevision, ParameterIds.FiPipeOldId))
                        {
                            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FiPipeOldId));
                            FiPipeOld = GetControlById<ComboBoxControlViewModel>(ParameterIds.FiPipeOldId);
                            VisibilityParamsG1 = Visibility.Visible;
                        }
                        else
                        {
                            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FiPipeNewId));
                            FiPipeNew = GetControlById<ComboBoxControlViewModel>(ParameterIds.FiPipeNewId);
                            VisibilityParamsG2 = Visibility.Visible;
                        }

                        isParamVersionDone = true;
                        // A second device read, so that the control added just now also gets its
                        // value.
                        RefreshControlData(DataSource.Device);
                    }
                }
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // This only stops rearming. A read already in progress still completes, and its
                // handler then sees the flag as false.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            // Controls are keyed by parameter id, and the binding properties below look them up by
            // that same id.
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.SensorTypeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QmaxId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QminId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.VmaxId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.VminId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.TPId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.TMId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AdminPinId, TextBoxType.String));
            // The alarm flags appear as a check box group built from the ActiveAlarms flags type.
            ControlData.Add(new CheckBoxGroupControlViewModel(ParameterIds.ActiveAlarmsId, "Grupa", typeof(Brasatra.PemSpecific.Dtm.Flags.ActiveAlarms)));
        }

        #region Databindings

        public ComboBoxControlViewModel SensorType => GetControlById<ComboBoxControlViewModel>(ParameterIds.SensorTypeId);
        public TextBoxControlViewModel Qmax => GetControlById<TextBoxControlViewModel>(ParameterIds.QmaxId);
        public TextBoxControlViewModel Qmin => GetControlById<TextBoxControlViewModel>(ParameterIds.QminId);
        public TextBoxControlViewModel Vmax => GetControlById<TextBoxControlViewModel>(ParameterIds.VmaxId);
        public TextBoxControlViewModel Vmin => GetControlById<TextBoxControlViewModel>(ParameterIds.VminId);
        public TextBoxControlViewModel TP => GetControlById<TextBoxControlViewModel>(ParameterIds.TPId);
        public TextBoxControlViewModel TM => GetControlById<TextBoxControlViewModel>(ParameterIds.TMId);
        public TextBoxControlViewModel AdminPin => GetControlById<TextBoxControlViewModel>(ParameterIds.AdminPinId);
        /// <summary>
        /// Set only by AddAdditionalParams. It stays null until the revision is known, and also
        /// when the other pipe variant was chosen.
        /// </summary>
        public ComboBoxControlViewModel FiPipeOld { get; set; }
        public ComboBoxControlViewModel FiPipeNew { get; set; }
        public CheckBoxGroupControlViewModel ActiveAlarms => GetControlById<CheckBoxGroupControlViewModel>(ParameterIds.ActiveAlarmsId);

        public Visibility VisibilityParamsG1 
        { 
            get => _visibilityParamsG1; 
            set => SetProperty(ref _visibilityParamsG1, value); 
        }
        public Visibility VisibilityParamsG2
        {
            get => _visibilityParamsG2;
            set => SetProperty(ref _visibilityParamsG2, value);
        }

        #endregion Databindings

        #region ThreadSafeMethods

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Reads only parameter controls whose Refreshing flag is set. Exceptions are
                // swallowed because one escaping a timer callback would end the process. Only
                // CyclicReadMessageHandler rearms the timer.
                RefreshControlData(DataSource.Device,
                    predicate: model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    dtmResponseCallback: CyclicReadMessageHandler);
            }
            catch (Exception)
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);
            
            lock(_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    // Arms one more tick only while the page is loaded. Chaining the timer this
                    // way means a new read is scheduled only after the previous responses have
                    // been handled.
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }
       
        #endregion ThreadSafeMethods

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (DtmEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    // Runs a refresh with default arguments for every offline-data update message
                    // in the batch, so two such messages cause two refreshes.
                    RefreshControlData();
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
            }
            catch (Exception e)
            {
                LogException("ProcessMessages", e);
            }
            // The response is always passed on to the base class processing.
            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
