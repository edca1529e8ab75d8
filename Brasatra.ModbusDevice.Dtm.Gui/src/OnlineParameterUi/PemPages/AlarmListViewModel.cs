/*
 * Backs a page that shows recent alarms through a viewer model taken from the parent online UI
 * model. It reloads its parameter data from the cache when the page loads and whenever an
 * offline-data update event arrives. A one-shot timer and a page-loaded flag hold the polling
 * state. Both are touched only under a lock on the timer object, so an unload on the UI thread and
 * a response handled on another thread see the same flag.
 */
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.SharedLib.Dtm.Gui.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class AlarmListViewModel : PageViewModel
    {
        #region Private
        /// <summary>
        /// Built with only a callback, so the timer starts disarmed; each Change(_timerTick,
        /// Timeout.Infinite) schedules exactly one firing.
        /// </summary>
        private readonly System.Threading.Timer _cyclicReadTimer;
        /// <summary>
        /// Delay in milliseconds before each firing, so 10000 gives ten seconds.
        /// </summary>
        private int _timerTick = 10000;

        private bool _pageLoaded;
        #endregion Private

        #region ctor
        public AlarmListViewModel()
        {
            _cyclicReadTimer = new System.Threading.Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(DataSource.Cache);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
            if(AlarmsViewerViewModel == null)
            {
                // Fetched from the parent once and kept afterwards; the as-cast result is used
                // directly, so the parent must be an OnlineParameterUiViewModel.
                AlarmsViewerViewModel = (DtmUiViewModel as OnlineParameterUiViewModel).AlarmsViewerViewModel;
            }
            // Empties the shared list on every load, including loads where the viewer model was
            // already set.
            AlarmsViewerViewModel.LastAlarms.Clear();
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }
        #endregion ctor

        #region Internal
        protected override void CreateControlData()
        {
        }

        public AlarmListViewerViewModel AlarmsViewerViewModel { get; set; }
        #endregion Internal

        #region Commands
        public CommandHandler ZeroCommand { get; set; }

        private void CyclicTimerTick(object state)
        {
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                // Re-arms only while the page is shown, so after an unload the chain of reads ends
                // with the response already in flight.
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
                if (dtmEvent is SydaRio.DtmManager.DtmUiMessages.OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Cache);
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion Commands
    }
}
