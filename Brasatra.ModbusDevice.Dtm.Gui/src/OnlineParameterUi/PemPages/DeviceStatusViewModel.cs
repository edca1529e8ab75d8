/*
 * Page model for device status. It registers four parameter controls, reads them from the device
 * when the page loads, and then polls the device about once a second while the page stays loaded.
 * The timer is one-shot: loading arms it, each tick sends a cancellable read, and the response
 * handler re-arms it only while _pageLoaded is true. As a result reads never overlap and polling
 * stops after unload. _cyclicReadTimer also serves as the lock that guards _pageLoaded between the
 * UI thread and the timer callback. On load, three extra controls are added once if the device
 * revision supports them.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Flags;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// PageViewModel for 'Devcie status' page in 'Online parameters'.
    /// </summary>
    public class DeviceStatusViewModel : PageViewModel
    {
        #region local Fields

        /// <summary>
        /// Created with no due time, so it stays idle until PageControlLoaded arms it.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        private Visibility _visibilityParamsG1;
        /// <summary>
        /// Delay in milliseconds from loading, or from handling one cyclic response, to the next
        /// tick.
        /// </summary>
        private int _timerTick = 1000;
        /// <summary>
        /// Set only after a revision other than "v0.0" has been checked, so the extra controls are
        /// added at most once. A null or "v0.0" revision leaves it false, and the next load
        /// retries.
        /// </summary>
        private bool isParamVersionDone = false;

        #endregion local Fields

        #region public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceStatusViewModel()
        {
            // Timer for cyclic read

            _cyclicReadTimer = new Timer(CyclicTimerTick);
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.FilterModeForQId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FilterConstatTimeId, TextBoxType.UnsignedInteger));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DeviceWorkTimeId, TextBoxType.UnsignedInteger));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserDeviceWorkTimeId, TextBoxType.UnsignedInteger));

        }

        /// <summary>
        /// Method for initializing the page
        /// </summary>
        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        /// <summary>
        /// OnSelectionChanged event of TabReferences
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            RefreshControlData(DataSource.Device);

            // Taking the same lock as CyclicReadMessageHandler keeps the flag and the timer re-arm
            // consistent between the two threads.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                // A due time of 1000 ms with an infinite period makes the timer fire once.
                // Re-arming is left to the response handler.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
             // Runs after the first device read and after the timer is armed.
             AddAdditionalParams();
        }

        /// <summary>
        /// OnSelectionChanged event of TabReferences
        /// </summary>
        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            // The timer is not stopped here. A pending tick may still read once, but its handler
            // sees false and does not re-arm.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }
        /// <summary>
        /// Remains null unless AddAdditionalParams finds the binary input parameter available for
        /// the revision.
        /// </summary>
        public CheckBoxGroupControlViewModel BinaryInputState { get; set; }
        public CheckBoxGroupControlViewModel BinaryOutputState { get; set; }
        public TextBoxControlViewModel CurrentLoopValue { get; set; }

        public ComboBoxControlViewModel FilterModeForQ => GetControlById<ComboBoxControlViewModel>(ParameterIds.FilterModeForQId);

        public TextBoxControlViewModel FilterConstatTime => GetControlById<TextBoxControlViewModel>(ParameterIds.FilterConstatTimeId);

        public TextBoxControlViewModel DeviceWorkTime => GetControlById<TextBoxControlViewModel>(ParameterIds.DeviceWorkTimeId);

        public TextBoxControlViewModel UserDeviceWorkTime => GetControlById<TextBoxControlViewModel>(ParameterIds.UserDeviceWorkTimeId);

        public Visibility VisibilityParamsG1
        {
            get => _visibilityParamsG1;
            set => SetProperty(ref _visibilityParamsG1, value);
        }
        #endregion public Methods

        #region Private Methods

        private void AddAdditionalParams()
        {
            if (!isParamVersionDone)
            {
                // Collapsed on every attempt until the check completes. It becomes Visible only
                // when the extra controls are added.
                VisibilityParamsG1 = Visibility.Collapsed;
                var rev = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (rev != null)
                {
                    if (rev.Revision != "v0.0")
                    {
                        // Availability of the binary input parameter alone decides whether all
                        // three extra controls are added.
                        if (VersionDifferences.IsParameterAvailable(rev, ParameterIds.BinaryInputStateId))
                        {
                            ControlData.Add(new CheckBoxGroupControlViewModel(ParameterIds.BinaryInputStateId, "BinaryInputStates", typeof(BinaryInputStates)));
                            ControlData.Add(new CheckBoxGroupControlViewModel(ParameterIds.BinaryOutputStateId, "BinaryOutputsStates", typeof(BinaryOutputsStates)));
                            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CurrentLoopValueId, TextBoxType.Float));

                            // Looked up again by id after adding, so the properties point to the
                            // instances held in ControlData.
                            BinaryInputState = GetControlById<CheckBoxGroupControlViewModel>(ParameterIds.BinaryInputStateId);
                            BinaryOutputState = GetControlById<CheckBoxGroupControlViewModel>(ParameterIds.BinaryOutputStateId);
                            CurrentLoopValue = GetControlById<TextBoxControlViewModel>(ParameterIds.CurrentLoopValueId);
                            VisibilityParamsG1 = Visibility.Visible;
                        }

                        isParamVersionDone = true;
                        // A second device read lets newly added controls get values. It runs even
                        // when nothing was added.
                        RefreshControlData(DataSource.Device);
                    }
                }
            }
            
        }


        /// <summary>
        /// Tick event of cyclic read
        /// </summary>
        /// <param name="state"></param>
        private void CyclicTimerTick(object state)
        {
            // Reads only controls whose Refreshing flag is set. Responses go to
            // CyclicReadMessageHandler, which schedules the next tick. Exceptions are swallowed
            // because this runs on a thread-pool timer callback. If an exception is thrown, no
            // response arrives to re-arm the timer, so polling resumes only on the next page load.
            try
            {
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch
            {
                //Never throw exceptions
            }
        }

        /// <summary>
        /// Method handling the responses for cyclic read
        /// </summary>
        /// <param name="responseMessages"></param>
        private void CyclicReadMessageHandler(IEnumerable<Fdt.Dtm.DtmResponseMessage> responseMessages)
        {
            // Responses are applied before the next tick is scheduled, so each cycle starts after
            // the previous one has finished.
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    // For example, a response handled after unload leaves the timer idle.
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }

        #endregion Private Methods
    }
}
