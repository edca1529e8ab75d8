/*
 * Shows the device's LCD settings as five combo boxes and one text box bound to parameter IDs, and
 * keeps them current while the page is on screen. On load it reads the controls from the device
 * once and arms a one-shot timer. Each tick reads only the controls still flagged as refreshing,
 * and the response handler re-arms the timer while the page stays loaded. Offline data updates
 * reload the controls from the cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brasatra.SharedLib.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.MpcSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class LcdViewModel : PageViewModel
    {
        #region private fields
        /// <summary>
        /// One-shot timer that drives cyclic device reads; the same object is the lock guarding
        /// _pageLoaded, so arming and disarming see a consistent flag.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// True between PageControlLoaded and PageControlUnloaded; checked under the timer lock
        /// before each re-arm.
        /// </summary>
        private bool _pageLoaded;
        /// <summary>
        /// Delay in milliseconds from handling one read's responses to starting the next, so reads
        /// are spaced by completion rather than by a fixed period.
        /// </summary>
        private int _timerTick = 1000;
        #endregion

        public LcdViewModel()
        {
            // The callback-only Timer constructor leaves the timer stopped, so nothing fires until
            // PageControlLoaded calls Change.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }


        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // The first read happens here, before the timer is armed, so the page fills without
            // waiting a tick.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // A period of Timeout.Infinite makes this a single shot; later shots are scheduled
                // by CyclicReadMessageHandler.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // Only the flag is cleared: a shot already scheduled still fires once, but its
                // handler sees false and does not re-arm, which ends the cycle.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.LocalOperationId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.ConfigurationId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Lcd1VariableId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Lcd2VariableId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DecimalPointId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients6Id, TextBoxType.ValueFormat5));
        }
        #region public properties
        public ComboBoxControlViewModel LocalOperation { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.LocalOperationId); } }
        public ComboBoxControlViewModel Configuration { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.ConfigurationId); } }
        public ComboBoxControlViewModel Lcd1Variable { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.Lcd1VariableId); } }
        public ComboBoxControlViewModel Lcd2Variable { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.Lcd2VariableId); } }
        public ComboBoxControlViewModel DecimalPoint { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.DecimalPointId); } }
        public TextBoxControlViewModel AuxilaryCoefficients6 { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients6Id); } }
        #endregion

        #region timer handlers
        private void CyclicTimerTick(Object state)
        {
            // Exceptions are swallowed because an unhandled exception on a thread-pool timer
            // callback would end the process.
            try
            {
                // The predicate limits this read to parameter controls whose Refreshing flag is
                // set.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch { }
        }
        #endregion

        #region message handlers
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            // Responses are applied before the re-arm, so the next read starts a full tick after
            // this one is handled.
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        protected override void HandleDtmSpecificEvent(Fdt.FdtList<Fdt.Dtm.DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var message in eventMessages)
            {
                if (message is OfflineDataUpdateMessage)
                {
                    // Each OfflineDataUpdateMessage in the batch triggers its own cache reload, so
                    // two such messages cause two reloads.
                    RefreshControlData(DataSource.Cache);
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

            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
