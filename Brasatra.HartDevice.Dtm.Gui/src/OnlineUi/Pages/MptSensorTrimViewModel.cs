/*
 * Backs the sensor trim page. It registers five parameter controls and reads them all from the
 * device once the page has loaded. After that it keeps reading the refreshing ones about every two
 * seconds while the page stays loaded. The polling uses a one-shot timer that is re-armed only
 * from the read-completion handler, so a new cyclic read never starts before the previous response
 * has been handled. The shared _pageLoaded flag, guarded by a lock on the timer, ends that chain
 * after unload. Two commands open the SetSensorTrim popup for input 1 or input 2, and the input 2
 * controls are shown only when the sensor connections value exceeds 2.
 */
#region

using System;
using System.Windows;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartUniversal.Dtm;
using Brasatra.MptSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Gui;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using HartUniversalParameterIds = Brasatra.HartUniversal.Dtm.ParameterIds;
using MptParameterIds = Brasatra.MptSpecific.Dtm.ParameterIds;

#endregion

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class MptSensorTrimViewModel : PageViewModel
    {
        #region Private Fields

        /// <summary>
        /// Created unarmed. PageControlLoaded and CyclicReadMessageHandler schedule it with a
        /// period of -1, so each Change yields exactly one tick. The instance also serves as the
        /// lock object for _pageLoaded.
        /// </summary>
        private readonly System.Threading.Timer _cyclicReadTimer;
        /// <summary>
        /// True only between PageControlLoaded and PageControlUnloaded. It is checked under the
        /// timer lock before re-arming, so no tick is scheduled once the page is unloaded.
        /// </summary>
        private bool _pageLoaded;      
        private Visibility _input2Visibility;
        /// <summary>
        /// Delay in milliseconds from the end of one cyclic read to the next tick; with 2000, a
        /// read whose handler runs at time t schedules the next tick at t + 2000.
        /// </summary>
        private int _timerTick = 2000;
        #endregion

        #region Construction

        /// <summary>
        ///     Constructor
        /// </summary>
        public MptSensorTrimViewModel()
        {
            // The callback-only constructor leaves due time and period infinite, so no tick runs
            // until PageControlLoaded arms the timer.
            _cyclicReadTimer = new System.Threading.Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        #endregion

        #region Overrides

        /// <summary>
        ///     Is called during PageViewModel initialization
        /// </summary>
        protected override void CustomInitialize()
        {
           RefreshPageSummaryState();
          // Subscribed during initialization; offline data update events then reach
          // HandleDtmSpecificEvent, which triggers a full device read.
          GetDtmUiMessaging().DtmSpecificEventOccured += HandleDtmSpecificEvent;
        }


        /// <summary>
        ///     The PageControlLoaded method is called by the view after the page control has been
        ///     loaded and before it's shown
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            //Read all parameters once
            this.RefreshControlData(DataSource.Device);
            
            //Start cycle
            lock(_cyclicReadTimer)
            {
                // Setting the flag and arming the timer inside one lock keeps an unload on another
                // thread from slipping in between the two steps.
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, -1);              
            }

           
            SensorCalibrationInput1Command = new CommandHandler(Input1Calibration, true);
            SensorCalibrationInput2Command = new CommandHandler(Input2Calibration, true);

            // Uses the SensorConnections control registered in CreateControlData and its current
            // value. For example, a value of 3 shows the input 2 controls, while 2 or less
            // collapses them.
            if (SensorConnections.Value.Value > 2)
            {
                Input2Visibility = Visibility.Visible;
            }
            else
            {
                Input2Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Opens the SetSensorTrim popup with the primary variable and the input 1 lower and upper
        /// trim points. DtmUiViewModel must be an OnlineParameterUiViewModel; otherwise the as-cast
        /// yields null and the call throws.
        /// </summary>
        private void Input1Calibration()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetSensorTrim", new System.Collections.Generic.List<string>
            {
                HartUniversalParameterIds.PrimaryVariableId,
                MptParameterIds.SensorLowerTrimPointInput1Id,
                MptParameterIds.SensorUpperTrimPointInput1Id
            });
        }

        /// <summary>
        /// Same popup as Input1Calibration, but with the input 2 trim points.
        /// </summary>
        private void Input2Calibration()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).AddPopup("SetSensorTrim", new System.Collections.Generic.List<string>
            {
                HartUniversalParameterIds.PrimaryVariableId,
                MptParameterIds.SensorLowerTrimPointInput2Id,
                MptParameterIds.SensorUpperTrimPointInput2Id
            });
        }


        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            // Clearing the flag does not stop a read already in flight. Its completion handler
            // sees false and does not re-arm, which ends the polling chain.
            lock(_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        /// <summary>
        ///     Called when the page is initializing in order to allow the derived
        ///     class to create the control data
        /// </summary>
        protected override void CreateControlData()
        {
            // Each id registered here is what the matching property getter below looks up, so a
            // control must be added here before its property can return it.
            base.ControlData.Add(new ComboBoxControlViewModel(MptParameterIds.InputRangesId));
            base.ControlData.Add(new ComboBoxControlViewModel(MptParameterIds.SensorConnectionsId));
            base.ControlData.Add(new ComboBoxControlViewModel(MptParameterIds.CJCTypesId));
            base.ControlData.Add(new TextBoxControlViewModel(HartUniversalParameterIds.PrimaryVariableLoopCurrentId, TextBoxType.Float));
            base.ControlData.Add(new TextBoxControlViewModel(HartUniversalParameterIds.PrimaryVariableId, TextBoxType.Float));
        }

        #endregion

        #region Properties

        public CommandHandler SensorCalibrationInput1Command { get; set; }

        public CommandHandler SensorCalibrationInput2Command { get; set; }

        public ComboBoxControlViewModel SensorConnections
        {
            get { return GetControlById<ComboBoxControlViewModel>(MptParameterIds.SensorConnectionsId); }
        }

        public ComboBoxControlViewModel CJCTypes
        {
            get { return GetControlById<ComboBoxControlViewModel>(MptParameterIds.CJCTypesId); }
        }

        public ComboBoxControlViewModel InputRanges
        {
            get { return GetControlById<ComboBoxControlViewModel>(MptParameterIds.InputRangesId); }
        }

        public TextBoxControlViewModel PrimaryVariable
        {
            get { return GetControlById<TextBoxControlViewModel>(HartUniversalParameterIds.PrimaryVariableId); }
        }

        public TextBoxControlViewModel PrimaryVariableLoopCurrent
        {
            get { return GetControlById<TextBoxControlViewModel>(HartUniversalParameterIds.PrimaryVariableLoopCurrentId); }
        }

        public Visibility Input2Visibility
        {
            get { return _input2Visibility; }
            set { SetProperty(ref _input2Visibility, value); }
        }

        #endregion

        #region Private Methods

        private void CyclicTimerTick(object state)
        {
            try
            {
               
                // Reads from the device only controls that are ParameterControlViewModel with
                // Refreshing set, as a cancellable request. CyclicReadMessageHandler runs on
                // completion and schedules the next tick. Any exception thrown while issuing the
                // request is caught and discarded.
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => (model is ParameterControlViewModel) && ((ParameterControlViewModel) model).Refreshing, CyclicReadMessageHandler);
            }
            catch
            {
            }
           
        }

        /// <summary>
        ///     Called when a cyclic refresh request has been confirmed
        /// </summary>
        /// <param name="responseMessages">The messages</param>
        private void CyclicReadMessageHandler(System.Collections.Generic.IEnumerable<DtmResponseMessage> responseMessages)
        {
            // The base handler applies the responses before the next cycle is considered.
            DefaultMessageHandler(responseMessages);

            lock(_cyclicReadTimer)
            {
                // Re-arms only while loaded; after PageControlUnloaded the chain ends here.
                if(_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, -1);                    
                }
            }
        }


        /// <summary>
        ///     Handles a specific event message
        /// </summary>
        /// <param name="eventMessages">The event messages. Several messages could yield in one event</param>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            foreach(DtmEventMessage eventMessage in eventMessages)
            {
                // Each OfflineDataUpdateMessage in the batch triggers its own full read from the
                // device, so two such messages in one event cause two reads.
                if(eventMessage is OfflineDataUpdateMessage)
                {
                    //Update all parameters offline here
                    this.RefreshControlData(DataSource.Device);
                }
            }
        }

        #endregion
    }
}
