/*
 * Backs a device page that shows a write-protect checkbox and one float parameter, and offers four
 * buttons that each send a single Modbus action request to the device. Loading the page reads
 * every control from the device, builds the commands and arms a one-shot timer. Each tick re-reads
 * only the controls flagged as refreshing, and the response handler re-arms the timer while the
 * page stays loaded, so cyclic reads never overlap and follow one another at roughly the tick
 * interval. Offline-data update events reload the controls from the cache instead of the device.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Dtm;
using System.Threading;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;

using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.MpcSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using Brasatra.MpcSpecific.Dtm.Model;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class ActionsViewModel : PageViewModel
    {
        /// <summary>
        /// Created without a due time, so it stays idle until Change arms it; it is also the lock
        /// object that keeps _pageLoaded and the re-arm in CyclicReadMessageHandler consistent.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;

        /// <summary>
        /// Delay in milliseconds between handling one cyclic response and starting the next read,
        /// so 2000 gives about one read every two seconds plus the device round trip.
        /// </summary>
        private int _timerTick = 2000;

        public ActionsViewModel()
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
            RefreshControlData(DataSource.Device);

            // The commands are rebuilt on every load, replacing any from an earlier load; each one
            // wraps a single action sent through SendActionMessage.
            ZeroingPressureCommand = new CommandHandler(() =>
            {
                SendActionMessage(ModbusActions.ZeroingPressure);
            }, true);

            SetWPCommand = new CommandHandler(() =>
            {
                SendActionMessage(ModbusActions.SetWP);
            }, true);

            RemoveWPCommand = new CommandHandler(() =>
            {
                SendActionMessage(ModbusActions.RemoveWP);
            }, true);

            HotResetCommand = new CommandHandler(() =>
            {
                SendActionMessage(ModbusActions.HotReset);
            }, true);


            // Timeout.Infinite as the period makes this a single tick; every later tick is
            // scheduled only by CyclicReadMessageHandler.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            // Clearing the flag under the same lock stops the response handler from scheduling
            // another tick.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        #region Control data
        /// <summary>
        /// The ids added here are the ones WriteProtect and AuxilaryCoefficients2 look up, so both
        /// places must change together.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.WriteProtectId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients2Id, TextBoxType.Float));
        }

        public CommandHandler ZeroingPressureCommand
        {
            get;
            set;
        }

        public CommandHandler SetWPCommand
        {
            get;
            set;
        }

        public CommandHandler RemoveWPCommand
        {
            get;
            set;
        }

        public CommandHandler HotResetCommand
        {
            get;
            set;
        }
        
        #endregion

        /// <summary>
        /// Builds a one-item list holding a ModbusFunctionRequest with a fresh invoke id and
        /// DisplayLog set, and sends it through the cancellable request path.
        /// </summary>
        private void SendActionMessage(ModbusActions action)
        {
            FdtList<DtmRequestMessage> actionMessage = new FdtList<DtmRequestMessage>()
                                                           {
                                                               new ModbusFunctionRequest(GetInvokeId(), action)
                                                                   {
                                                                       DisplayLog = true
                                                                   }
                                                           };
            SendCancellableRequestMessages(actionMessage);
        }

        public CheckBoxControlViewModel WriteProtect
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.WriteProtectId); }
        }
        
        public TextBoxControlViewModel AuxilaryCoefficients2
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients2Id); }
        }

        #region Cyclic parameter read
        private void CyclicTimerTick(object state)
        {
            // Exceptions from starting the read are swallowed; re-arming happens only in
            // CyclicReadMessageHandler.
            try
            {
                // Unlike the full read on load, only ParameterControlViewModel instances whose
                // Refreshing is true are re-read.
                RefreshControlData(DataSource.Device, cancellable: CancellableUiRequest.Cancellable,
                    predicate: model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    dtmResponseCallback: CyclicReadMessageHandler);
            }
            catch
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            // Values are applied first, then the next tick is scheduled, unless unloading has
            // cleared _pageLoaded, which ends the cycle.
            DefaultMessageHandler(responseMessages);
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }
        #endregion

        #region Processing message

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            // Each OfflineDataUpdateMessage in the batch triggers its own cache refresh, so two
            // such messages in one batch refresh twice.
            foreach (var item in eventMessages)
            {
                if (item is OfflineDataUpdateMessage)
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
            // Base processing runs for every response after the logged try block.
            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
