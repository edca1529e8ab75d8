/*
 * Drives a chart page that shows one flow-type parameter and a plot fed with device chart data.
 * When the page loads, it reads cached control values, arms a one-shot timer, creates the plot and
 * export command, and asks once for historical chart data. Each tick reads the refreshing controls
 * from the device and requests new chart points. The replies to both requests re-arm the timer
 * while the page is loaded. _pageLoaded is shared between the UI thread and the timer and response
 * threads, under a lock on the timer object.
 */
using System;
using System.Threading;
using Brasatra.PemSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt.Dtm;
using Fdt;
using Microsoft.Win32;
using SydaRio.DtmManager;
using ParameterExposure = SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class ChartPageViewModel : PageViewModel
    {
        /// <summary>
        /// One-shot System.Threading.Timer that is also the lock object guarding _pageLoaded across
        /// the UI, timer and response threads.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;

        /// <summary>
        /// Delay in milliseconds before each tick. The timer is re-armed only after a response
        /// arrives, so the real period is 2000 ms plus the time the read takes.
        /// </summary>
        private int _timerTick = 2000;

        public ChartPageViewModel()
        {
            // Created without a due time, so it stays idle until PageControlLoaded calls Change.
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
            // Load initial control data. This like all other synchronous methods
            // calls will return only after this got fully processed and all control
            // data is available.
            RefreshControlData(ParameterExposure.DataSource.Cache);

            // start seperate thread for cyclic reading to avoid many client server fights
            // for locking the device access
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // Fires once after 2000 ms. The period of Timeout.Infinite means no repeat, so
                // each later tick depends on a response handler re-arming it.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            // HanleGetChartDataResponse adds points to this plot, so it must exist before the
            // first chart response arrives.
            ChartComponent = new PlotViewModel();
            ExportCommand = new CommandHandler(ExportDataRequest,true);
            // Asks once per load for stored chart history; the cyclic ticks then fetch new points
            // through GetChartData.
            GetHistoricalChartData();
        }        

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // Only stops further re-arming; a tick that is already due still runs once, and
                // its responses then leave the timer idle.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            // generate controls
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QId, TextBoxType.FourDecimalPlaces));
        }

        public TextBoxControlViewModel Q { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.QId); } }

        private PlotViewModel _chartComponent;

        public PlotViewModel ChartComponent
        {
            get { return _chartComponent; }
            set { SetProperty(ref _chartComponent, value); }
        }

        public CommandHandler ExportCommand { get; set; }

        private void CyclicTimerTick(object state)
        {
            try
            {

                // Reads from the device only the ParameterControlViewModel instances flagged
                // Refreshing; the filter skips any other control type.
                RefreshControlData(ParameterExposure.DataSource.Device,
                    CancellableUiRequest.Cancellable,
                    model =>
                    {
                        if (!(model is ParameterControlViewModel)) return false;

                        return ((ParameterControlViewModel)model).Refreshing;
                    }, CyclicReadMessageHandler);

                // Sent as its own request. Its response is handled in ProcessMessage and also
                // re-arms the timer.
                GetChartData();
            }
            catch
            {
                // ignored
                //possible exception if the dtm gets unloaded before the asynchronous call
            }
        }

        private void GetChartData()
        {
            var messages = new FdtList<DtmRequestMessage>();
            messages.Add(new GetChartDataRequest(GetInvokeId()));
            SendCancellableRequestMessages(messages);
        }

        private void GetHistoricalChartData()
        {
            var messages = new FdtList<DtmRequestMessage>();
            messages.Add(new GetHistoricalChartDataRequest(GetInvokeId()));
            SendCancellableRequestMessages(messages);
        }

        /// <summary>
        /// Runs when the cyclic control read completes, applies the default response handling, and
        /// then re-arms the timer unless the page has been unloaded in the meantime.
        /// </summary>
        private void CyclicReadMessageHandler(System.Collections.Generic.IEnumerable<DtmResponseMessage> responseMessages)
        {
            // trigger default handling
            DefaultMessageHandler(responseMessages);

            // rearm the timer
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }


        private void ExportDataRequest()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "CSV files (*.csv)|*.csv";
            // ShowDialog returns a nullable bool, so Cancel or closing the dialog yields false or
            // null and nothing is sent.
            if (saveDialog.ShowDialog() == true)
            {
                var messages = new FdtList<DtmRequestMessage>();
                // Only the chosen path travels in the request; this method itself writes no file.
                messages.Add(new ExportChartDataRequest(GetInvokeId())
                {
                    FileName = saveDialog.FileName
                });
                SendCancellableRequestMessages(messages);
            }
        }


        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                // Chart responses are consumed here and do not reach the base handler. If handling
                // throws, the exception is logged and the message falls through to
                // base.ProcessMessage.
                if (dtmResponseMessage is GetChartDataResponse)
                {
                    HanleGetChartDataResponse(dtmResponseMessage as GetChartDataResponse);
                    return;
                }
            }
            catch(Exception e) 
            {
                LogException("ProcessMessages", e);
            }
            
            base.ProcessMessage(dtmResponseMessage);
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            // handle the page specific events
            base.HandleDtmSpecificEvent(eventMessages);
            foreach (var evt in eventMessages)
            {
                // Only OfflineDataUpdateMessage triggers a reload from the cache; other events get
                // just the base handling above.
                if (evt is OfflineDataUpdateMessage)
                {
                    // the event says we should update views with input type offline data
                    // get values from the dtm cache
                    RefreshControlData(ParameterExposure.DataSource.Cache);
                }
            }
        }

        private void HanleGetChartDataResponse(GetChartDataResponse getChartDataResponse)
        {
            // Appends the received points to the plot created in PageControlLoaded.
            ChartComponent.AddPoints(getChartDataResponse.ChartData);
            lock (_cyclicReadTimer)
            {
                // A second re-arm path next to CyclicReadMessageHandler. Change replaces the
                // pending due time, so whichever of the two responses comes later sets the next
                // tick.
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }
    }
}
