/*
 * View model for the live chart page. When the page loads it fills the Pv text box from the cache,
 * creates an empty plot model, asks for historical chart data and arms a one-shot timer. On each
 * tick it reads the refreshing parameter controls from the device and requests new chart points.
 * The cyclic-read handler and the chart-data handler both re-arm the timer, but only while
 * _pageLoaded is true, so unloading ends the cycle after the pending tick. The timer object is
 * also the lock that guards _pageLoaded and every re-arm.
 */
using System;
using System.Collections.Generic;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages;
using Fdt.Dtm;
using Microsoft.Win32;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System.Threading;
using Brasatra.MpcSpecific.Dtm;
namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class ChartPageViewModel : PageViewModel
    {
        #region Constructors

        public ChartPageViewModel()
        {
            // The single-argument Timer constructor leaves the timer stopped, so nothing runs
            // until Change is called in PageControlLoaded.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
                _pageLoaded = false;
        }

        #endregion

        #region Variables
        /// <summary>
        /// Serves both as the cyclic read timer and as the lock object for _pageLoaded and every
        /// Change call.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        private bool _disableAnimation;
        private PlotViewModel _chartComponent;
        /// <summary>
        /// Delay in milliseconds between one finished cycle and the next tick; it is never used as
        /// a repeating period.
        /// </summary>
        private int _timerTick = 2000;
        #endregion

        #region Private Methods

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
				// The period is Timeout.Infinite, so the timer fires once after 2000 ms; later
				// ticks come only from the response handlers re-arming it.
				_cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            // A new PlotViewModel is created on every load, so points gathered during an earlier
            // visit are not kept.
            ChartComponent = new PlotViewModel();
            this.ExportCommand = new CommandHandler(ExportDataRequest, true);
            GetHistoricalChartData();
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // Clearing the flag does not stop a tick that is already scheduled; that tick
                // still runs, but its handlers no longer re-arm the timer.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PvId, TextBoxType.Float));
        }

        public TextBoxControlViewModel Pv
        {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PvId); }
        }

        public PlotViewModel ChartComponent
        {
            get { return _chartComponent; }
            set { SetProperty(ref _chartComponent, value); }
        }

        public CommandHandler ExportCommand
        {
            get;
            set;
        }

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Only ParameterControlViewModel instances whose Refreshing flag is set are read
                // from the device; their responses go to CyclicReadMessageHandler, which re-arms
                // the timer.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);

                // Sent on every tick next to the parameter read, so both responses re-arm the
                // timer; each Change replaces the pending due time, which leaves at most one tick
                // scheduled.
                GetChartData();
            }
            catch { }
        }

        private void GetChartData()
        {

            Fdt.FdtList<DtmRequestMessage> requestMessages = new Fdt.FdtList<DtmRequestMessage>();
            requestMessages.Add(new GetChartDataRequest(GetInvokeId()));
            SendCancellableRequestMessages(requestMessages);
        }

        private void GetHistoricalChartData()
        {
            Fdt.FdtList<DtmRequestMessage> requestMessages = new Fdt.FdtList<DtmRequestMessage>();
            requestMessages.Add(new GetHistoricalChartDataRequest(GetInvokeId()));
            SendCancellableRequestMessages(requestMessages);
        }

        /// <summary>
        /// Applies the cyclic-read responses with the default handling, then schedules the next
        /// tick if the page is still shown.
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
        /// Asks the user for a CSV file path; if the dialog is cancelled no export request is sent.
        /// </summary>
        private void ExportDataRequest()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV files (*.csv)|*.csv";

            if (saveFileDialog.ShowDialog() == true)
            {

                Fdt.FdtList<DtmRequestMessage> requestMessages = new Fdt.FdtList<DtmRequestMessage>();

                requestMessages.Add(new ExportChartDataRequest(GetInvokeId()) { FileName = saveFileDialog.FileName });
                SendCancellableRequestMessages(requestMessages);
            }
        }

        /// <summary>
        /// A GetChartDataResponse is handled here and returns without base processing. Any other
        /// response, or a chart response whose handling throws (after the exception is logged),
        /// goes on to base.ProcessMessage.
        /// </summary>
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is GetChartDataResponse)
                {
                    HanleGetChartDataResponse(dtmResponseMessage as GetChartDataResponse);
                    return;
                }
            }
            catch (Exception exception)
            {
                LogException("ProcessMessages", exception);
            }

            base.ProcessMessage(dtmResponseMessage);
        }

        /// <summary>
        /// Each OfflineDataUpdateMessage in the batch triggers its own reload of the controls from
        /// the cache.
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

        /// <summary>
        /// Appends the received points to the plot model, then re-arms the one-shot timer while the
        /// page stays loaded.
        /// </summary>
        private void HanleGetChartDataResponse(GetChartDataResponse getChartDataResponse)
        {
            ChartComponent.AddPoints(getChartDataResponse.ChartData);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
					_cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        #endregion
    }
}
