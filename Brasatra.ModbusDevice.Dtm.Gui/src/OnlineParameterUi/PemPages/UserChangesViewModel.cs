/*
 * Backs a page listing user parameter-change logs. On load it creates the changes control view
 * model once, using the device resource provider of the owning online or offline UI view model,
 * then shows a spinner and requests user logs, passing how many records it already holds.
 * ProcessMessage appends each returned new record to that control and hides the spinner. A
 * one-shot timer is armed on load, with its re-arm gated by _pageLoaded under a lock on the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System.Threading;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using SydaRio.DtmManager.Globalization;
using Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi;
using Brasatra.PemSpecific.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class UserChangesViewModel : PageViewModel
    {
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Created lazily on the first successful load and kept afterwards, together with its log
        /// collection.
        /// </summary>
        private ParameterChangesControlViewModel _parameterChangesControlVM;
        private Visibility _spinningWheelVisibility;

        /// <summary>
        /// Ten-second delay, in milliseconds, used when arming the timer.
        /// </summary>
        private int _timerTick = 10000;

        public UserChangesViewModel()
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
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            // Only built when missing, so reloading the page reuses the records already collected.
            if (ParameterChangesControlVM == null)
            {
                // Any owning view model that is not OnlineParameterUiViewModel is treated as
                // OfflineParameterUiViewModel.
                if (this.DtmUiViewModel is OnlineParameterUiViewModel)
                {
                    var resourceProvider = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceModelResourceProvider;
                    if (resourceProvider != null)
                    {
                        ParameterChangesControlVM = new ParameterChangesControlViewModel(DtmUiViewModel,
                            resourceProvider);
                    }
                }
                else
                {
                    var resourceProvider = ((DtmUiViewModel as OfflineParameterUiViewModel).DeviceModelResourceProvider);
                    if (resourceProvider != null)
                    {
                        ParameterChangesControlVM = new ParameterChangesControlViewModel(DtmUiViewModel,
                            resourceProvider);
                    }
                }
            }

            // Without a resource provider nothing is requested and the spinner is left unchanged.
            if (ParameterChangesControlVM == null)
                return;

            SpinningWheelVisibility = Visibility.Visible;
            // CurrentNumberOfRecords carries the count already held, for example 0 on the first
            // load, or 25 after an earlier load added 25 records.
            SendRequestMessages(new FdtList<DtmRequestMessage>()
            {
                new GetUserLogsRequest(GetInvokeId()) { CurrentNumberOfRecords = ParameterChangesControlVM.LogCollection.Count}
            });
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        #region Control data
        /// <summary>
        /// No ControlData entries; the page content is held in ParameterChangesControlVM.
        /// </summary>
        protected override void CreateControlData()
        {
        }

        public ParameterChangesControlViewModel ParameterChangesControlVM
        {
            get { return _parameterChangesControlVM; }
            set { SetProperty(ref _parameterChangesControlVM, value, "ParameterChangesControlVM"); }
        }

        public Visibility SpinningWheelVisibility
        {
            get { return _spinningWheelVisibility; }
            set { SetProperty(ref _spinningWheelVisibility, value, "SpinningWheelVisibility"); }
        }
        #endregion

        #region Cyclic parameter read

        private void CyclicTimerTick(object state)
        {
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        #endregion

        #region Processing message
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                // Records are appended in the order NewRecords yields them, and the spinner is
                // collapsed only after every one is added; other responses go straight to base.
                if (dtmResponseMessage is GetUserLogsResponse)
                {
                    foreach (var item in (dtmResponseMessage as GetUserLogsResponse).NewRecords)
                    {
                        ParameterChangesControlVM.AddParameterLog(item);
                    }
                    SpinningWheelVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown mid-loop leaves the earlier records added and the spinner
                // visible, and base processing still runs afterwards.
                LogException("ProcessMessages", ex);
            }
            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
