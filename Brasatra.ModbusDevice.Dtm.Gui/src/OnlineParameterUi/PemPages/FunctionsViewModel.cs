/*
 * Backs the device functions page, where five commands each ask the parent online UI model to open
 * a popup named after the action, passing an empty parameter list. The page uses the same
 * one-second polling chain as the other pages: a one-shot timer is armed on load and re-armed from
 * the response handler while the page stays loaded. Cached data is reloaded on load and on
 * offline-data update events. Two parameter groups are shown only after a usable device revision
 * has been checked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Brasatra.SharedLib.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using Brasatra.ModbusDevice.Dtm.Shared;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class FunctionsViewModel : PageViewModel
    {
        /// <summary>
        /// Disarmed until the page loads; locking on it guards _pageLoaded between the UI thread
        /// and the timer and response threads.
        /// </summary>
        private readonly System.Threading.Timer _cyclicReadTimer;
        /// <summary>
        /// Milliseconds between a handled response and the next device read.
        /// </summary>
        private int _timerTick = 1000;
        private bool isParamVersionDone = false;

        private bool _pageLoaded;

        private Visibility _visibilityParamsG1;
        public Visibility VisibilityParamsG1
        {
            get { return _visibilityParamsG1; }
            set { SetProperty(ref _visibilityParamsG1, value); }
        }

        private Visibility _visibilityParamsG2;
        public Visibility VisibilityParamsG2
        {
            get { return _visibilityParamsG2; }
            set { SetProperty(ref _visibilityParamsG2, value); }
        }

        private string _modbusDosingEnabled;
        public FunctionsViewModel()
        {
            _cyclicReadTimer = new System.Threading.Timer(CyclicTimerTick);
            _pageLoaded = false;
            // Commands exist from construction, so bindings have targets before the first load;
            // PageControlLoaded replaces them with new instances.
            ClearUserTotalizersCommand = new CommandHandler(ClearUserTotalizers, true);
            ClearUserWorkTimeCommand = new CommandHandler(ClearUserWorkTime, true);
            ClearDeviceErrorsCommand = new CommandHandler(ClearDeviceErrors, true);
            SetDefaultParametersCommand = new CommandHandler(SetDefaultParameters, true);
            SetFactoryParametersCommand = new CommandHandler(SetFactoryParameters, true);
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // Loads from the cache, whereas the dosing page reads the device when it loads.
            RefreshControlData(DataSource.Cache);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            AddAdditionalParams();

            ClearUserTotalizersCommand = new CommandHandler(ClearUserTotalizers, true);
            ClearUserWorkTimeCommand = new CommandHandler(ClearUserWorkTime, true);
            ClearDeviceErrorsCommand = new CommandHandler(ClearDeviceErrors, true);
            SetDefaultParametersCommand = new CommandHandler(SetDefaultParameters, true);
            SetFactoryParametersCommand = new CommandHandler(SetFactoryParameters, true);
        }

        private void AddAdditionalParams()
        {
            // Runs on each load until a usable revision is seen, then never again for this
            // instance. Both groups stay collapsed until then.
            if (!isParamVersionDone)
            {
                VisibilityParamsG1 = Visibility.Collapsed;
                VisibilityParamsG2 = Visibility.Collapsed;
                var deviceRevision = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (deviceRevision != null)
                {
                    if (deviceRevision.Revision != "v0.0")
                    {
                        // Example: if the helper reports "v2.7.0" as lower than "v2.8.825", both
                        // groups stay collapsed and no later load checks again; a null revision or
                        // "v0.0" keeps them collapsed and the check is retried on the next load.
                        bool paramsNotAvailable = DeviceRevisionExtension.IsLowerThan(deviceRevision.Revision, "v2.8.825");
                        VisibilityParamsG1 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;
                        VisibilityParamsG2 = paramsNotAvailable ? Visibility.Collapsed : Visibility.Visible;
                        isParamVersionDone = true;
                        RefreshControlData(DataSource.Cache);
                    }
                }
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
        }

        public CommandHandler ClearUserTotalizersCommand { get; set; }
        public CommandHandler ClearUserWorkTimeCommand { get; set; }
        public CommandHandler ClearDeviceErrorsCommand { get; set; }
        public CommandHandler SetDefaultParametersCommand { get; set; }
        public CommandHandler SetFactoryParametersCommand { get; set; }


        /// <summary>
        /// Opens the named popup with no parameters. The as-cast result is used directly, so the
        /// parent must be an OnlineParameterUiViewModel; the four methods below follow the same
        /// pattern.
        /// </summary>
        private void ClearUserTotalizers()
        {
            var parameters = new List<string>();
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("ClearUserTotalizers", parameters);
        }

        private void ClearUserWorkTime()
        {
            var parameters = new List<string>();
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("ClearUserWorkTime", parameters);
        }

        private void ClearDeviceErrors()
        {
            var parameters = new List<string>();
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("ClearDeviceErrors", parameters);
        }

        private void SetDefaultParameters()
        {
            var parameters = new List<string>();
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetDefaultParameters", parameters);
        }

        private void SetFactoryParameters()
        {
            var parameters = new List<string>();
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetFactoryParameters", parameters);
        }

        /// <summary>
        /// Runs on a thread-pool thread and asks for a device read of the parameter controls
        /// flagged Refreshing. The response comes back through CyclicReadMessageHandler, which
        /// schedules the next tick. Exceptions are swallowed so that none escapes the timer
        /// callback.
        /// </summary>
        private void CyclicTimerTick(object state)
        {
            try
            {
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable,
                    model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    CyclicReadMessageHandler);
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                // Re-arms only while the page is loaded, so unloading stops polling after the read
                // already in flight.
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
                // Every matching event in the batch triggers a separate reload from the cache.
                if (dtmEvent is SydaRio.DtmManager.DtmUiMessages.OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Cache);
                }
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
