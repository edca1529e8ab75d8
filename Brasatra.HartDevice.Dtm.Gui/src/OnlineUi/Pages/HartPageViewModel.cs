using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Base of the HART pages added with the online user interface: the page reads its controls
    /// from the device when it loads and, with a cycle time, re-reads the refreshing ones while it
    /// is loaded; it also makes the commands that open a wizard popup.
    /// </summary>
    public abstract class HartPageViewModel : PageViewModel
    {
        #region Fields

        /// <summary>
        /// One-shot timer, re-armed after each read has been handled, so reads never overlap; it
        /// also locks _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private readonly int _timerTick;
        private bool _pageLoaded;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the page.
        /// </summary>
        /// <param name="timerTick">Milliseconds between two cyclic reads; 0 reads once, on load.</param>
        protected HartPageViewModel(int timerTick = 0)
        {
            _timerTick = timerTick;
            _cyclicReadTimer = new Timer(CyclicTimerTick);
        }

        #endregion

        #region Overrides

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            if (ControlData.Count > 0)
            {
                RefreshControlData(DataSource.Device);
            }

            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                ArmTimer();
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

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            if (eventMessages.Any(message => message is OfflineDataUpdateMessage))
            {
                RefreshControlData(DataSource.Cache);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns a command that opens the wizard popup <paramref name="popupId"/> of the online
        /// user interface with the given parameters.
        /// </summary>
        /// <param name="popupId">The popup id; its scenario is the class id + "Popup".</param>
        /// <param name="parameterIds">The parameters the popup shows.</param>
        protected CommandHandler OpenPopupCommand(string popupId, params string[] parameterIds)
        {
            return new CommandHandler(() => (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup(popupId, parameterIds.ToList()));
        }

        /// <summary>
        /// Called on each cycle, after the refreshing controls have been asked for.
        /// </summary>
        protected virtual void OnCyclicRead()
        {
        }

        /// <summary>
        /// Arms the next cyclic read, while the page is loaded.
        /// </summary>
        protected void ArmTimer()
        {
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded && _timerTick > 0)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        #endregion

        #region Private methods

        private void CyclicTimerTick(object state)
        {
            // A pool thread: an exception here would end the process (e.g. the DTM unloaded
            // during the call).
            try
            {
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
                OnCyclicRead();
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);
            ArmTimer();
        }

        #endregion
    }
}
