/*
 * Presents the device's Modbus settings (address, baud rate, parity and one coefficient) and sends
 * new address or baud/parity values as cancellable function requests. PropertyChanged handlers
 * hooked in CustomInitialize copy each new Value of the Address, BaudRates and Parity controls
 * into AddressValue, BaudRateValue and ParityValue, which the two send methods read. While the
 * page is loaded, a one-shot timer reads the refreshing controls from the device and is re-armed
 * from the response handler, so reads never stack up on a slow device. Offline data updates reload
 * the controls from the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Brasatra.SharedLib.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.MpcSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class ModbusViewModel : PageViewModel
    {
        #region private fields
        /// <summary>
        /// One-shot cyclic-read timer; the same object is the lock guarding _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// True only between PageControlLoaded and PageControlUnloaded; decides whether the
        /// response handler re-arms the timer.
        /// </summary>
        private bool _pageLoaded;
        /// <summary>
        /// Copy of the Address control's Value, kept up to date by Address_PropertyChanged.
        /// </summary>
        private string _addressValue;
        /// <summary>
        /// Last item seen in BaudRates.Value; stays null until a Value change arrives.
        /// </summary>
        private ComboBoxItemViewModel _baudRatesValue;
        /// <summary>
        /// Last item seen in Parity.Value; stays null until a Value change arrives.
        /// </summary>
        private ComboBoxItemViewModel _parityValue;
        /// <summary>
        /// Delay in milliseconds between handling one read's responses and starting the next.
        /// </summary>
        private int _timerTick = 1000;
        #endregion

        public ModbusViewModel()
        {
            // The callback-only Timer constructor leaves the timer stopped until PageControlLoaded
            // calls Change.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;

            SetAddressCommand =
                new CommandHandler(()=> {SendChangeAddressMessage();},true);

            SetBuadParityCommand =
                new CommandHandler(() => { SendChangeBaudParityMessage(); }, true);
        }


        void BaudRates_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of Value are mirrored; notifications for other properties of the
            // control are ignored.
            if (e.PropertyName.Equals("Value"))
            {
                BaudRateValue = BaudRates.Value;
            }
        }

        void Parity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                ParityValue = Parity.Value;
            }
        }

        void Address_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                AddressValue = Address.Value;
            }
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
            // These subscriptions are made once here and nothing in this class removes them, so
            // the mirrored values track the controls for their whole lifetime.
            Address.PropertyChanged += Address_PropertyChanged;
            Parity.PropertyChanged += Parity_PropertyChanged;
            BaudRates.PropertyChanged += BaudRates_PropertyChanged;
            
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // The first read happens before the timer is armed, so the page fills without waiting
            // a tick.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // Timeout.Infinite as period makes this a single shot; later shots come from
                // CyclicReadMessageHandler.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        private void SendChangeAddressMessage()
        {
            var msgs = new Fdt.FdtList<DtmRequestMessage>
            {
                new ExecuteFunctionRequest(GetInvokeId(), "ChangeDeviceAddress")
                {
                    // Both address arguments go through Convert.ToByte on strings, so text that is
                    // not a number from 0 to 255 throws before any request is sent, for example
                    // "300" gives an OverflowException.
                    ModbusTransactionRequest = MpcSpecific.Dtm.Commands.Create.BuildModbusSetAddressRequest(Convert.ToByte(Address.Value), Convert.ToByte(AddressValue)),
                    DisplayAlarm = true
                }
            };

            SendCancellableRequestMessages(msgs);
        }

        private void SendChangeBaudParityMessage()
        {
            var msgs = new Fdt.FdtList<DtmRequestMessage>
            {
                new ExecuteFunctionRequest(GetInvokeId(), "ChangeDeviceAddress")
                {
                    // BaudRateValue and ParityValue must have been set by a Value change before
                    // this runs, since their Value is read directly; each result must also fit in
                    // a byte.
                    ModbusTransactionRequest = MpcSpecific.Dtm.Commands.Create.BuildModbusSetBaudParityRequest(Convert.ToByte(Address.Value), Convert.ToByte(BaudRateValue.Value), Convert.ToByte(ParityValue.Value)),
                    DisplayLog = true
                }
            };

            SendCancellableRequestMessages(msgs);
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // A shot already scheduled still fires once, but its handler sees false and stops
                // the cycle.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {

            // Each control is keyed by its parameter ID, which the properties below use to look it
            // up.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AddressId, TextBoxType.ValueFormat1U));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BaudRatesId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.ParityId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients1Id, TextBoxType.Float));
            
        }

        #region public properties
        public CommandHandler SetAddressCommand { get; set; }
        public CommandHandler SetBuadParityCommand { get; set; }
        public TextBoxControlViewModel Address
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AddressId); }
        }
        public ComboBoxControlViewModel BaudRates
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BaudRatesId); }
        }
        public ComboBoxControlViewModel Parity { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.ParityId); } }
        public string AddressValue {
            get
            {
                return _addressValue;
            }

            set
            {
                SetProperty(ref _addressValue ,value);
            }
        }
        public ComboBoxItemViewModel BaudRateValue {
            get
            {
                return _baudRatesValue;
            }

            set
            {
                SetProperty(ref _baudRatesValue, value);
            }
        }
        public ComboBoxItemViewModel ParityValue {
            get
            {
                return _parityValue;
            }

            set
            {
                SetProperty(ref _parityValue, value);
            }
        }
        #endregion

        #region timer handlers
        private void CyclicTimerTick(Object state)
        {
            // Exceptions are swallowed because an unhandled exception on a thread-pool timer
            // callback would end the process.
            try
            {
                // The predicate limits this read to parameter controls whose Refreshing flag is
                // set.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch { }
        }
        #endregion

        #region message handlers
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            // Responses are applied before the re-arm, so the next read starts a full tick after
            // this one is handled.
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        protected override void HandleDtmSpecificEvent(Fdt.FdtList<Fdt.Dtm.DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var message in eventMessages)
            {
                if (message is OfflineDataUpdateMessage)
                {
                    // Each OfflineDataUpdateMessage in the batch triggers its own cache reload.
                    RefreshControlData(DataSource.Cache);
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
            }
            catch (Exception e)
            {
                LogException("ProcessMessages", e);
            }

            base.ProcessMessage(dtmResponseMessage);
        }
        #endregion
    }
}
