/*
 * Defines the offline parameter page for four filter groups (LCD, current loop, PWM and Modbus),
 * each with a mode choice and an integer delay, plus a prefiltration setting that depends on the
 * device revision. The fixed controls are registered in CreateControlData and read back by id
 * through the properties. Every GetControlDataResponse goes through ProcessMessage, which first
 * tries to add the prefiltration control and then passes the message to the base class. That extra
 * control is stored in a field with change notification and has its own visibility, because
 * whether it exists is known only once the revision is.
 */
using System.Windows;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class FiltersViewModel : PageViewModel
    {
        #region C O N S T A N T S

        #endregion

        #region V A R I A B L E S

        /// <summary>
        /// Becomes true once a usable revision has been checked. It stays false while the revision
        /// is null or "v0.0", so the check is retried on each later GetControlDataResponse.
        /// </summary>
        private bool isParamVersionDone;
        /// <summary>
        /// Stays null unless AddAdditionalParams finds the prefiltration parameter available for
        /// the revision.
        /// </summary>
        private TextBoxControlViewModel _prefiltration;
        /// <summary>
        /// Starts collapsed, so the prefiltration box stays hidden on revisions that lack the
        /// parameter.
        /// </summary>
        private Visibility _prefiltrationVisibility = Visibility.Collapsed;

        #endregion

        #region P U B L I C

        #region Controls Data

        protected override void CreateControlData()
        {
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.LcdFilterModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LcdFilterDelayId, TextBoxType.Integer));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.CurrentLoopFilterModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CurrentLoopFilterDelayId, TextBoxType.Integer));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PwmFilterModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmFilterDelayId, TextBoxType.Integer));

            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.ModbusFilterModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.ModbusFilterDelayId, TextBoxType.Integer));
        }

        #endregion //Controls Data

        #region Properties

        public ComboBoxControlViewModel LcdFilterMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.LcdFilterModeId); }
        }

        public TextBoxControlViewModel LcdFilterDelay
        {
            get { return GetControlById<TextBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.LcdFilterDelayId); }
        }

        public ComboBoxControlViewModel CurrentLoopFilterMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.CurrentLoopFilterModeId); }
        }

        public TextBoxControlViewModel CurrentLoopFilterDelay
        {
            get { return GetControlById<TextBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.CurrentLoopFilterDelayId); }
        }

        public ComboBoxControlViewModel PwmFilterMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.PwmFilterModeId); }
        }

        public TextBoxControlViewModel PwmFilterDelay
        {
            get { return GetControlById<TextBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.PwmFilterDelayId); }
        }

        public ComboBoxControlViewModel ModbusFilterMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.ModbusFilterModeId); }
        }

        public TextBoxControlViewModel ModbusFilterDelay
        {
            get { return GetControlById<TextBoxControlViewModel>(PemSpecific.Dtm.ParameterIds.ModbusFilterDelayId); }
        }

        /// <summary>
        /// Unlike the fixed controls above, this control is held in a field and raises change
        /// notification, because it can appear after the page has been built.
        /// </summary>
        public TextBoxControlViewModel Prefiltration
        {
            get { return _prefiltration; }
            set { SetProperty(ref _prefiltration, value, "Prefiltration"); }
        }
        public Visibility PrefiltrationVisibility
        {
            get { return _prefiltrationVisibility; }
            set { SetProperty(ref _prefiltrationVisibility, value, "PrefiltrationVisibility"); }
        }

        #endregion // Properties

        #endregion //PUBLIC

        #region P R O T E C T E D

        #region Base class extension

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        /// <summary>
        /// A failure while adding the extra parameter is logged instead of thrown, so
        /// base.ProcessMessage still runs for every message, whatever its type.
        /// </summary>
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            if (dtmResponseMessage is GetControlDataResponse)
            {
                try
                {
                    AddAdditionalParams();
                }
                catch (System.Exception ex)
                {
                    LogException("ProcessMessages", ex);
                }
            }
            base.ProcessMessage(dtmResponseMessage);
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(DataSource.Cache);
        }
        #endregion //Base class extension

        #endregion //PROTECTED

        #region P R I V A T E

        private void AddAdditionalParams()
        {
            if (!isParamVersionDone)
            {
                // This assigns the field directly, so it raises no change notification. Only the
                // setter call below, reached when the parameter is available, notifies the view.
                _prefiltrationVisibility = Visibility.Collapsed;
                // The revision comes from the owning OfflineParameterUiViewModel. If it is null,
                // nothing else happens and the flag stays false.
                var revision = (DtmUiViewModel as OfflineParameterUiViewModel).DeviceRevision;
                if (revision != null)
                {
                    // With a revision of "v0.0", the check is skipped and retried on a later
                    // response.
                    if ((revision.Revision != "v0.0"))
                    {
                        if (VersionDifferences.IsParameterAvailable(revision, ParameterIds.PrefiltrationId))
                        {
                            // The control must be in ControlData before the next line, which reads
                            // it back by the same id.
                            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrefiltrationId, TextBoxType.Integer));
                            Prefiltration = GetControlById<TextBoxControlViewModel>(ParameterIds.PrefiltrationId);
                            PrefiltrationVisibility = Visibility.Visible;
                        }
                        // The flag is set before the refresh below, so if processing reaches this
                        // method again, the block is skipped and the control cannot be added
                        // twice.
                        isParamVersionDone = true;
                        // Reloads values from the cache so the newly added control, if there is
                        // one, gets its value. This also runs when prefiltration is not available.
                        RefreshControlData(DataSource.Cache);
                    }
                }
            }
        }

        #endregion // PRIVATE
    }
}
