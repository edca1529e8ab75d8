/*
 * Backs the basic settings page. It creates controls for a fixed list of parameter ids, including
 * a date-time parameter split into separate part controls, and reads them all from the device when
 * the page loads. While the page stays loaded, it re-reads about once a second only the controls
 * marked as refreshing. The one-shot timer is rearmed only after each read's responses are
 * handled. Once the device revision is known and supports it, a language control is added and
 * shown through the V2 visibility property.
 */
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using static System.DateTime;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class BasicSettingsViewModel : PageViewModel
    {
        /// <summary>
        /// Timer that is idle until the page loads and fires once per arming. It is also the lock
        /// that protects _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Pause in milliseconds after a cyclic read's responses are handled, before the next read
        /// starts.
        /// </summary>
        private int _timerTick = 1000;

        /// <summary>
        /// Set after the revision check has run on a known revision, so the language control is
        /// never added twice.
        /// </summary>
        private bool isParamVersionDone = false;
        private bool _pageLoaded;
        private Visibility _visibilityParamsV2;
        private Visibility _visibilityParamsV3;

        /// <summary>
        /// Backing field, so that the language control added later raises change notification for
        /// its bindings.
        /// </summary>
        private ComboBoxControlViewModel _deviceLanguage;

        public BasicSettingsViewModel()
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

            // Every control is read once on load; the cyclic timer then re-reads only the
            // refreshing ones.
            RefreshControlData(DataSource.Device);
            lock (_cyclicReadTimer)
            {
                // Setting the flag and arming the timer happen under the lock that the response
                // handler also takes.
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }

            AddAdditionalParams();
        }

        private void AddAdditionalParams()
        {
            if (!isParamVersionDone)
            {
                VisibilityParamsV2 = Visibility.Collapsed;
                VisibilityParamsV3 = Visibility.Collapsed;

                DeviceRevision deviceRevision = (DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (deviceRevision != null)
                {
                    // A null revision or "v0.0" leaves the flag false, so the check repeats on the
                    // next load.
                    if (deviceRevision.Revision != "v0.0")
                    {
                        // There is no alternative control here. When the revision lacks the
                        // language parameter nothing is added, but the flag is still set, so the
                        // check does not run again.
                        if (VersionDifferences.IsParameterAvailable(deviceRevision, ParameterIds.DeviceLanguageId))
                        {
                            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DeviceLanguageId));
                            DeviceLanguage = GetControlById<ComboBoxControlViewModel>(ParameterIds.DeviceLanguageId);
                            VisibilityParamsV2 = Visibility.Visible;
                        }

                        isParamVersionDone = true;
                        // Re-reads from the device so the newly added language control is filled
                        // in.
                        RefreshControlData(DataSource.Device);
                    }
                }
            }
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // Stops future rearming. A read already in progress still finishes, and its
                // handler skips the rearm.
                _pageLoaded = false;
            }
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.MainScreenId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SwitchScreensIntervalId, TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserPinId, TextBoxType.String));
            
            // The date-time parameter gets a main control plus six controls. Each of their ids
            // adds a suffix named after a .NET format specifier for hour, minute, second, year,
            // month and day.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId, TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_HH", TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_mm", TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_ss", TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_yyyy", TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_MM", TextBoxType.Time));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DateTimeId + "_dd", TextBoxType.Time));            
        }

        #region Databindings

        public ComboBoxControlViewModel MainScreen => GetControlById<ComboBoxControlViewModel>(ParameterIds.MainScreenId);
        public TextBoxControlViewModel SwitchScreensInterval => GetControlById<TextBoxControlViewModel>(ParameterIds.SwitchScreensIntervalId);
        public TextBoxControlViewModel UserPin => GetControlById<TextBoxControlViewModel>(ParameterIds.UserPinId);
        /// <summary>
        /// Only the main date-time control is exposed here; the six part controls can be reached
        /// only through their ids.
        /// </summary>
        public TextBoxControlViewModel DateTime => GetControlById<TextBoxControlViewModel>(ParameterIds.DateTimeId);

        public ComboBoxControlViewModel DeviceLanguage 
        { 
            get => _deviceLanguage;
            set => SetProperty(ref _deviceLanguage, value);
        }

        public Visibility VisibilityParamsV2
        {
            get => _visibilityParamsV2;
            set => SetProperty(ref _visibilityParamsV2, value); 
        }

        public Visibility VisibilityParamsV3
        {
            get => _visibilityParamsV3;
            set => SetProperty(ref _visibilityParamsV3, value); 
        }
        #endregion Databindings

        #region ThreadSafeMethods

        private void CyclicTimerTick(object state)
        {
            try
            {
                // Only parameter controls that are refreshing are read. Exceptions are discarded,
                // because one escaping this thread-pool callback would terminate the process.
                RefreshControlData(DataSource.Device,
                    predicate: model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing,
                    dtmResponseCallback: CyclicReadMessageHandler);
            }
            catch (Exception)
            {
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);
            
            lock(_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    // Schedules the next single tick only while the page is loaded, so reads run
                    // back to back with a one-second gap.
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
                }
            }
        }
       
        #endregion ThreadSafeMethods

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (DtmEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    // Each offline-data update message in the batch triggers a separate refresh
                    // with default arguments.
                    RefreshControlData();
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
            // Every response is then handed to the base class processing.
            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
