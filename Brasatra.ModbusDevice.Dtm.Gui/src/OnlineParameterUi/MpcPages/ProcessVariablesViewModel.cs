/*
 * Displays eight process readings of the device as text boxes bound to parameter IDs and refreshes
 * them about once a second while the page is shown. Loading the page reads the controls from the
 * device and arms a one-shot timer. Each tick reads only the controls whose Refreshing flag is
 * set, and the response handler applies the values, then re-arms the timer if the page is still
 * loaded, so the next read waits for the previous one. Offline data updates reload the controls
 * from the cache instead of the device.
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
    public class ProcessVariablesViewModel : PageViewModel
    {
        #region private fields
        /// <summary>
        /// One-shot timer for the cyclic reads; the same object is the lock that keeps _pageLoaded
        /// and the re-arm decision consistent across threads.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Set on load and cleared on unload; the response handler re-arms the timer only while it
        /// is true.
        /// </summary>
        private bool _pageLoaded;
        /// <summary>
        /// Milliseconds from handling one read's responses to starting the next; with 1000 each
        /// read begins about a second after the last one finished.
        /// </summary>
        private int _timerTick = 1000;
        #endregion

        public ProcessVariablesViewModel()
        {
            // The callback-only Timer constructor creates a stopped timer, so no read runs before
            // PageControlLoaded.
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
            // This first read is issued before the timer is armed, so the values appear without
            // waiting a tick.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // Timeout.Infinite as period makes this a single shot; later shots are scheduled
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
                // handler sees false and does not re-arm, ending the cycle.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {

            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PercentRangeId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PvId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.Sensor2PressureId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.tvId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SvId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.Sensor2TempId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserPressureShiftId, TextBoxType.ValueFormat5));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CurrentLoopId, TextBoxType.ValueFormat5));
        }
        #region public properties
        public TextBoxControlViewModel PercentRange { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PercentRangeId); } }
        public TextBoxControlViewModel Pv { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PvId); } }
        public TextBoxControlViewModel Sensor2Pressure { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.Sensor2PressureId); } }
        public TextBoxControlViewModel tv { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.tvId); } }
        public TextBoxControlViewModel Sv { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SvId); } }
        public TextBoxControlViewModel Sensor2Temp { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.Sensor2TempId); } }
        public TextBoxControlViewModel UserPressureShift { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UserPressureShiftId); } }
        public TextBoxControlViewModel CurrentLoop { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.CurrentLoopId); } }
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
            // Responses are applied before the re-arm, so reads follow one another instead of
            // overlapping.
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
