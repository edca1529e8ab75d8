/*
 * View model for the dashboard page, which shows five float values: Pv, Tv, Sv and the upper and
 * lower sensor limits. When the page loads it reads them from the device and arms a one-shot
 * timer. Each tick re-reads the controls marked as refreshing, and the response handler re-arms
 * the timer while _pageLoaded is true. Unloading clears the flag so the cycle stops after the
 * pending tick. The timer object is the lock for the flag and every re-arm.
 */
using System.Collections.Generic;
using System.Threading;
using Brasatra.MpcSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class DashboardViewModel : PageViewModel
    {
        #region Constructors

        public DashboardViewModel()
        {
            // The timer is created stopped and starts only when PageControlLoaded calls Change.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
                _pageLoaded = false;
        }

        #endregion

        #region Private Methods

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).CurrentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            base.PageControlLoaded();
            // Values come from the device rather than the cache when the page is shown.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
				// Due time 1000 ms with an infinite period, so each tick is a single shot that
				// CyclicReadMessageHandler must re-arm.
				_cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // A tick already scheduled still runs once, but its handler sees the flag cleared
                // and does not re-arm the timer.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PvId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.tvId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SvId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UpperSensorLimitId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LowerSensorLimitId, TextBoxType.Float));
        }

	    public TextBoxControlViewModel Pv
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PvId); }
	    }

		public TextBoxControlViewModel Sv
		{
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SvId); }
		}

		public TextBoxControlViewModel Tv
		{
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.tvId); }
		}

		public TextBoxControlViewModel UpperSensorLimit
		{
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UpperSensorLimitId); }
		}

		public TextBoxControlViewModel LowerSensorLimit
		{
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.LowerSensorLimitId); }
		}

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Only ParameterControlViewModel instances with Refreshing set are read from the
                // device; their responses are passed to CyclicReadMessageHandler.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch { }
        }

        /// <summary>
        /// Applies the responses, then schedules the next read 1000 ms after this one finished, so
        /// slow device replies lengthen the cycle instead of stacking requests.
        /// </summary>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
					_cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }


        /// <summary>
        /// Each OfflineDataUpdateMessage in the batch triggers a reload of the controls from the
        /// cache.
        /// </summary>
        protected override void HandleDtmSpecificEvent(Fdt.FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            foreach (DtmEventMessage message in eventMessages)
            {
                if (message is OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Cache);
                }
            }
        }

        #endregion

        #region Variables

		/// <summary>
		/// Both the one-shot read timer and the lock object for _pageLoaded and Change calls.
		/// </summary>
		private readonly System.Threading.Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Milliseconds from the end of one cyclic read to the next tick.
        /// </summary>
        private int _timerTick = 1000;

        #endregion
    }
}
