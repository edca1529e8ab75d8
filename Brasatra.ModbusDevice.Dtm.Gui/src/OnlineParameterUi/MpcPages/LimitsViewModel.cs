/*
 * Backs a page of six float parameters: upper and lower sensor limits, lower and upper range
 * values, and minimum and maximum working temperature. Loading reads all of them from the device
 * and arms a one-shot timer. Each tick re-reads only the controls marked as refreshing, and the
 * response handler schedules the next tick only while the page is loaded, so polling stops after
 * unload. Offline-data update events refresh the controls from the cache.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Dtm;
using System.Threading;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;

using Brasatra.MpcSpecific.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class LimitsViewModel : PageViewModel
    {
        /// <summary>
        /// Constructed with only a callback, so it does not fire until PageControlLoaded calls
        /// Change; also used as the lock for _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;

        /// <summary>
        /// Milliseconds from one handled cyclic response to the next read.
        /// </summary>
        private int _timerTick = 2000;
        
        public LimitsViewModel()
        {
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
            RefreshControlData(DataSource.Device);
            // Flag and first tick are set together under the lock; the infinite period means later
            // ticks depend on each response arriving.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            // After this, the next response leaves the timer unarmed.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        #region Control data
        /// <summary>
        /// Every parameter shown by this page must be added here, because the properties below only
        /// look controls up by these ids.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UpperSensorLimitId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LowerSensorLimitId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LowerRangeValueId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UpperRangeValueId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.MinWorkTempId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.MaxWorkTempId, TextBoxType.Float));
        }

        public TextBoxControlViewModel UpperSensorLimit
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UpperSensorLimitId); }
        }

        public TextBoxControlViewModel LowerSensorLimit
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.LowerSensorLimitId); }
        }

        public TextBoxControlViewModel LowerRangeValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.LowerRangeValueId); }
        }

        public TextBoxControlViewModel UpperRangeValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UpperRangeValueId); }
        }

        public TextBoxControlViewModel MaxWorkTemp
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.MaxWorkTempId); }
        }

        public TextBoxControlViewModel MinWorkTemp
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.MinWorkTempId); }
        }
        #endregion

        #region Cyclic parameter read
        private void CyclicTimerTick(object state)
        {
            // Any exception is discarded; since scheduling lives in the response handler, no new
            // tick is set from here.
            try
            {
                // Reads from the device only the controls whose Refreshing flag is set, and routes
                // the reply to CyclicReadMessageHandler, which schedules the next tick.
                RefreshControlData(DataSource.Device, cancellable: CancellableUiRequest.Cancellable,
                    predicate: model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    dtmResponseCallback: CyclicReadMessageHandler);
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            // Applies the response before deciding whether to poll again, checking _pageLoaded
            // under the lock.
            DefaultMessageHandler(responseMessages);
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }
        #endregion

        #region Processing message

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            // The cache refresh repeats once per OfflineDataUpdateMessage found in the batch.
            foreach (var item in eventMessages)
            {
                if (item is OfflineDataUpdateMessage)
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
            // Every response reaches base processing, after the logged try block.
            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
