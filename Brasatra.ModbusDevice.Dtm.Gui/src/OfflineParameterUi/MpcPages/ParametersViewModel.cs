/*
 * Offline parameter page for the MPC device holding one float text box and one unit combo box. The
 * controls are created keyed by parameter id and read back by the same ids, loaded from the cache
 * on page load and reloaded on each offline data update message.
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
    public class ParametersViewModel : PageViewModel
    {

        /// <summary>
        /// The DampingId text box is typed as Float, and the unit uses the offline id.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DampingId,TextBoxType.Float));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PrimaryVariableUnitOfflineId));
          
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(Ds.Cache);
        }

        /// <summary>
        /// Returns the text box registered under DampingId in CreateControlData.
        /// </summary>
        public TextBoxControlViewModel UpperRangeValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.DampingId); }
        }

        public ComboBoxControlViewModel PrimaryVariableUnit
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PrimaryVariableUnitOfflineId); }
        }

        /// <summary>
        /// Base handling comes first, then one cache refresh per OfflineDataUpdateMessage in the
        /// batch.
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
