/*
 * Offline LCD settings page for the MPC device. CreateControlData registers one control per
 * parameter id, and each property fetches its control back by the same id, so an id used in a
 * getter must also be added there. Data is loaded from the cache when the page control loads, and
 * again for each offline data update message.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter;
using Brasatra.MpcSpecific.Dtm;
using Fdt;
using Fdt.Dtm;
using Fdt.Types;
using SydaRio.DtmManager.DtmUiMessages;
using Ds = SydaRio.DtmManager.ParameterExposure.DataSource;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.MpcPages
{
    public class LcdViewModel : PageViewModel
    {
        public LcdViewModel()
        {
        }

        /// <summary>
        /// Refreshes only the summary state. Nothing in this class subscribes to events, unlike the
        /// archive windows.
        /// </summary>
        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        
        /// <summary>
        /// The base load logic runs before the cache refresh.
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(Ds.Cache);
        }

        /// <summary>
        /// Five combo boxes and one float text box are added. The ids given here are the keys the
        /// getters below use.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.LocalOperationOfflineId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.ConfigurationOfflineId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Lcd1VariableOfflineId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.Lcd2VariableOfflineId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DecimalPointOfflineId));
            // Float typing applies to the auxiliary coefficient entry only. The other LCD settings
            // are choices.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.AuxilaryCoefficients6OfflineId, TextBoxType.Float));
        }

        public ComboBoxControlViewModel LocalOperation
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.LocalOperationOfflineId); }
        }

        public ComboBoxControlViewModel Configuration
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.ConfigurationOfflineId); }
        }

        public ComboBoxControlViewModel Lcd1Variable
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.Lcd1VariableOfflineId); }
        }

        public ComboBoxControlViewModel Lcd2Variable
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.Lcd2VariableOfflineId); }
        }

        public ComboBoxControlViewModel DecimalPoint
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.DecimalPointOfflineId); }
        }

        public TextBoxControlViewModel AuxilaryCoefficients6
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.AuxilaryCoefficients6OfflineId); }
        }

        /// <summary>
        /// Reloads every control from the cache for each OfflineDataUpdateMessage in the batch.
        /// Other messages go only to the base handler.
        /// </summary>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                var updateEM = eventMessage as OfflineDataUpdateMessage;
                if (updateEM != null)
                {
                    RefreshControlData(Ds.Cache);
                }
            }
        }
    }
}
