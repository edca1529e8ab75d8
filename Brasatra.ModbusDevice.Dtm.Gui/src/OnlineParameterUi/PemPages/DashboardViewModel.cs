using System.Threading;
using System.Windows.Threading;
using Brasatra.PemSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt.Dtm;
using Fdt;
using SydaRio.DtmManager;
using ParameterExposure = SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Live Q, V and loop current, read once a second while the page is loaded.
    /// </summary>
    public class DashboardViewModel : PageViewModel
    {
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Delay in ms between the end of one read and the start of the next. The timer is one-shot
        /// and CyclicReadMessageHandler rearms it.
        /// </summary>
        private int _timerTick = 1000;

        public DashboardViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        /// <summary>
        /// Stores the calling thread's dispatcher on the parent view model before the base load.
        /// DtmUiViewModel must be an OnlineParameterUiViewModel, or the cast yields null and this
        /// throws.
        /// </summary>
        public override void PageControlLoaded()
        {     
            (DtmUiViewModel as OnlineParameterUiViewModel).CurrentDispatcher = Dispatcher.CurrentDispatcher;
            base.PageControlLoaded();
            // Load initial control data. This like all other synchronous methods
            // calls will return only after this got fully processed and all control
            // data is available.
            RefreshControlData(ParameterExposure.DataSource.Cache);

            // start seperate thread for cyclic reading to avoid many client server fights
            // for locking the device access
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // The first live read comes 1000 ms after the cached values are shown.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // The tick already pending still runs, but its handler sees false and does not
                // rearm.
                _pageLoaded = false;
            }

        }


        protected override void CreateControlData()
        {
            // generate controls
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QId, TextBoxType.FourDecimalPlaces));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.VId, TextBoxType.FourDecimalPlaces));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CurrentLoopValueId, TextBoxType.FourDecimalPlaces));
        }

        public TextBoxControlViewModel Q { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.QId); } }
        public TextBoxControlViewModel V { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.VId); } }
        public TextBoxControlViewModel LoopCurrent { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.CurrentLoopValueId); } }

        private void CyclicTimerTick(object state)
        {
            try
            {

                // Only parameter controls with Refreshing set are read live. Other controls are
                // skipped.
                RefreshControlData(ParameterExposure.DataSource.Device,
                    CancellableUiRequest.Cancellable,
                    model =>
                    {
                        if (!(model is ParameterControlViewModel)) return false;

                        return ((ParameterControlViewModel)model).Refreshing;
                    }, CyclicReadMessageHandler);
            }
            catch
            {
                // ignored
                //possible exception if the dtm gets unloaded before the asynchronous call
            }
        }

        private void CyclicReadMessageHandler(System.Collections.Generic.IEnumerable<DtmResponseMessage> responseMessages)
        {
            // trigger default handling
            DefaultMessageHandler(responseMessages);

            // rearm the timer
            lock (_cyclicReadTimer)
            {
                // Rearming only after the response is handled keeps reads from overlapping.
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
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
    }
}
