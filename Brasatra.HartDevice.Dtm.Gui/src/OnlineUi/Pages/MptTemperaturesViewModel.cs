/*
 * Shows the parameter behind ParameterIds.FourthVariableId in a float text box and keeps it
 * current by polling the device. Loading the page refreshes the controls and arms a one-shot
 * timer. Each tick requests a device read of the controls that are refreshing, and the response
 * handler re-arms the timer while the page stays loaded. The loaded flag is read and written under
 * a lock on the timer, so after unloading at most one more read starts. Offline data update
 * events, subscribed at initialization, cause a full refresh.
 */
using System.Collections.Generic;
using System.Threading;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.Gui.ViewModel;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartUniversal.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class MptTemperaturesViewModel : PageViewModel
    {
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// With 2000 ms the first read starts 2 s after load, and each later read starts 2 s after
        /// the previous response is handled, so the real period is 2 s plus the read's round trip.
        /// </summary>
        private int _timerTick = 2000;

        public MptTemperaturesViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();

            // Routes DTM-specific events to the override below, which refreshes the controls on
            // offline data updates.
            this.GetDtmUiMessaging().DtmSpecificEventOccured += this.HandleDtmSpecificEvent;
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            this.RefreshControlData();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, -1);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            this.ControlData.Add(new TextBoxControlViewModel(ParameterIds.FourthVariableId, TextBoxType.Float));
        }

        #region Properties

        public TextBoxControlViewModel FourthVariable
        {
            get { return this.GetControlById<TextBoxControlViewModel>(ParameterIds.FourthVariableId); }
        }


        #endregion

        #region Cyclic Read

        private void CyclicTimerTick(object state)
        {
            // An exception from issuing the request is discarded; such a tick leads to no handler
            // call, so this path does not re-arm the timer.
            try
            {
                // Reads from the device only the controls whose Refreshing flag is set, and passes
                // CyclicReadMessageHandler as the callback that keeps the cycle going.
                this.RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model =>
                {
                    return model is ParameterControlViewModel &&
                           ((ParameterControlViewModel)model).Refreshing;
                },
                    CyclicReadMessageHandler);
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            this.DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    // Re-arms only while the page is loaded; an unload between request and
                    // response ends the polling.
                    _cyclicReadTimer.Change(_timerTick, -1);
                }
            }
        }
        #endregion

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
    }
}
