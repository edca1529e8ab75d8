/*
 * Backs an alarm list page of the online UI: when the page control loads it refreshes its data,
 * arms a one-shot timer and takes the alarm viewer view model from the owning
 * OnlineParameterUiViewModel, clearing that viewer's last alarms. Loading and unloading set and
 * clear a loaded flag under a lock on the timer, and the response handler re-arms the timer only
 * while that flag is set, so a read cycle ends once the page unloads. Offline data update events
 * cause a full control refresh.
 */
using System.Collections.Generic;
using System.Threading;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.Gui.ViewModel;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using System.Windows;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class AlarmListViewModel : PageViewModel
    {
        /// <summary>
        /// Built with only a callback, so it stays idle until Change arms it; it is also the lock
        /// object that guards _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Delay in milliseconds before the one-shot tick: 10000 means the callback runs 10 s after
        /// the timer is armed.
        /// </summary>
        private int _timerTick = 10000;
        public AlarmListViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            this.RefreshControlData();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // A period of -1 makes the timer fire once; any later tick depends on re-arming
                // after a response.
                _cyclicReadTimer.Change(_timerTick, -1);
            }
            // Fetched on the first load and kept; this needs DtmUiViewModel to be an
            // OnlineParameterUiViewModel.
            if (AlarmsViewerViewModel == null)
            {
                AlarmsViewerViewModel =
                    (this.DtmUiViewModel as OnlineParameterUiViewModel).AlarmsViewerViewModel;
            }

            // Every load starts with the viewer's last-alarms collection emptied, if it exists.
            if (AlarmsViewerViewModel.LastAlarms != null)
            {
                AlarmsViewerViewModel.LastAlarms.Clear();
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // Only the flag is cleared; an already armed tick can still fire once, but the
                // handler will not re-arm after it.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
        }

        public AlarmListViewerViewModel AlarmsViewerViewModel { get; set; }

        #region Command Handlers

        public CommandHandler ZeroCommand { get; set; }

        #endregion

        #region Cyclic Read

        private void CyclicTimerTick(object state)
        {
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            this.DefaultMessageHandler(responseMessages);

            // Checked under the same lock as load and unload, so a response that arrives after
            // unload schedules no further tick.
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, -1);
                }
            }
        }
        #endregion

        #region Messages
        private void HandleExecuteCommandResponse(ExecuteCommandResponse executeCommandResponse)
        {
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    this.RefreshControlData();
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            base.ProcessMessage(dtmResponseMessage);
        }

        #endregion
    }
}
