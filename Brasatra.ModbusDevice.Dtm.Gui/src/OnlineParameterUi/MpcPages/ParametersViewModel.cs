/*
 * View model for the device parameters page, covering damping, minimum span, the transfer function
 * and unit selections, three auxiliary coefficients and four communication counters. When the page
 * loads it reads these from the device and starts a one-shot timer. The timer's responses re-arm
 * it while _pageLoaded is true, giving a cyclic read about every 1000 ms after each reply. Every
 * processed response also leaves the primary variable unit selector enabled and editable. The
 * timer object is the lock that guards the flag and every re-arm.
 */
using System.Collections.Generic;
using System.Threading;
using Brasatra.MpcSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class ParametersViewModel : PageViewModel
    {
        #region Constructors

        public ParametersViewModel()
        {
            // The timer is created stopped and first fires after PageControlLoaded calls Change.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
                _pageLoaded = false;
        }

        #endregion

        #region Private Methods

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // The first fill reads the device, not the cache; cache reloads happen only on offline
            // data update events.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
				// A single shot after 1000 ms; later ticks depend on CyclicReadMessageHandler
				// re-arming the timer.
				_cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();
            lock (_cyclicReadTimer)
            {
                // A pending tick is not cancelled; it runs once more but its handler no longer
                // re-arms the timer.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DampingId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.MinSpanId, TextBoxType.Float));
            // The transfer function and unit parameters are shown as combo boxes; the other
            // parameters use text boxes.
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.TransferFunctionCodeId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PrimaryVariableUnitId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients0Id, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients4Id, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients5Id, TextBoxType.Float));
            // The four communication counters use the unsigned integer text box type; the
            // parameters above them use float.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.BusCommErrorCounterId, TextBoxType.UnsignedInteger));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SlaveExceptionCounterId, TextBoxType.UnsignedInteger));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.RxModeCounterId, TextBoxType.UnsignedInteger));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CrcRxErrorCounterId, TextBoxType.UnsignedInteger));
        }

	    public TextBoxControlViewModel Damping
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.DampingId); }
	    }
	
	    public TextBoxControlViewModel MinSpan
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.MinSpanId); }
	    }
	
	    public ComboBoxControlViewModel TransferFunctionCode
	    {
			get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.TransferFunctionCodeId); }
	    }
	
	    public ComboBoxControlViewModel PrimaryVariableUnit
	    {
			get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PrimaryVariableUnitId); }
	    }
	
	    public TextBoxControlViewModel AuxilaryCoefficients0
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients0Id); }
	    }
	
	    public TextBoxControlViewModel AuxilaryCoefficients4
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients4Id); }
	    }
	
	    public TextBoxControlViewModel AuxilaryCoefficients5
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients5Id); }
	    }
	
	    public TextBoxControlViewModel BusCommErrorCounter
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.BusCommErrorCounterId); }
	    }
	
	    public TextBoxControlViewModel SlaveExceptionCounter
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SlaveExceptionCounterId); }
	    }
	
	    public TextBoxControlViewModel RxModeCounter
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.RxModeCounterId); }
	    }
	
	    public TextBoxControlViewModel CrcRxErrorCounter
	    {
			get { return GetControlById<TextBoxControlViewModel>(ParameterIds.CrcRxErrorCounterId); }
	    }
	

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Only ParameterControlViewModel instances with Refreshing set are read; the reply
                // goes to CyclicReadMessageHandler, which keeps the cycle going.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch { }
        }

        /// <summary>
        /// Applies the replies with the default handling and re-arms the timer only while the page
        /// is loaded, so a reply after unloading ends the cycle.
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
        /// Each OfflineDataUpdateMessage in the batch reloads the controls from the cache.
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
        /// After the base handling of every response, the unit combo box is set back to enabled and
        /// editable, whatever state that handling left it in.
        /// </summary>
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            base.ProcessMessage(dtmResponseMessage);
            PrimaryVariableUnit.Enabled = true;
            PrimaryVariableUnit.ReadOnly = false;
        }


		#endregion

		#region Variables

		/// <summary>
		/// The one-shot read timer, also used as the lock for _pageLoaded and Change calls.
		/// </summary>
		private readonly System.Threading.Timer _cyclicReadTimer;
        private bool _pageLoaded;
        /// <summary>
        /// Milliseconds between a finished cyclic read and the next tick.
        /// </summary>
        private int _timerTick = 1000;

		#endregion
	}
}
