/*
 * Backs a page that shows process values as text fields and refreshes them from the device while
 * it is shown. It follows the same cycle as the basic parameters page: it fills from the cache on
 * load, a one-shot timer then reads the controls marked as refreshing, and the response handler
 * rearms the timer only while the page stays loaded. Offline data update events reload the values
 * from the cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Brasatra.PemSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class ProcessVariablesViewModel : PageViewModel
    {
        /// <summary>
        /// Disarmed after construction; the instance also serves as the lock object that guards
        /// _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Two seconds from the end of one cyclic read to the start of the next.
        /// </summary>
        private int _timerTick = 2000;

        public ProcessVariablesViewModel()
            : base()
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
            // The first fill comes from the cache; the device is first read when the timer fires
            // 2000 ms later.
            RefreshControlData(DataSource.Cache);

            // The response handler locks the same object, so the flag and the arming of the timer
            // are seen together.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            // Once the flag is cleared, the handler stops rearming; a tick that is already
            // scheduled may still fire once.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        /// <summary>
        /// Every id registered here is the key that the getters below look up.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.QId, TextBoxType.Float));
            // Info flags are formatted as hexadecimal; every other value on this page is a float.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.InfoFlagsId, TextBoxType.Hexadecimal));

            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SPlusId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SMinusId, TextBoxType.Float));

            ControlData.Add(new TextBoxControlViewModel(ParameterIds.USId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.USPlusId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.USMinusId, TextBoxType.Float));

          
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.VId, TextBoxType.Float));
        }

        public TextBoxControlViewModel Q
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.QId); }
        }

        public TextBoxControlViewModel S
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SId); }
        }

        public TextBoxControlViewModel SPlus
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SPlusId); }
        }

        public TextBoxControlViewModel SMinus
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SMinusId); }
        }

        public TextBoxControlViewModel US
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.USId); }
        }

        public TextBoxControlViewModel USPlus
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.USPlusId); }
        }

        public TextBoxControlViewModel USMinus
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.USMinusId); }
        }
       
        public TextBoxControlViewModel V
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.VId); }
        }

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Reads only the parameter controls flagged as Refreshing; the next read is
                // scheduled by the response handler.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, control =>
                   (control is ParameterControlViewModel) && ((ParameterControlViewModel)control).Refreshing,
                    CyclicReadMessageHandler);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Rearming only after the responses are handled keeps reads from overlapping. For example,
        /// with 2000 ms and a 500 ms read, reads begin about 2.5 s apart.
        /// </summary>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        protected override void HandleDtmSpecificEvent(Fdt.FdtList<Fdt.Dtm.DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                // Each OfflineDataUpdateMessage in the batch triggers its own reload from the
                // cache.
                if (eventMessage is OfflineDataUpdateMessage) RefreshControlData(DataSource.Cache);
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

            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
