/*
 * Offline device identification page for the PEM device, showing seven text fields.
 * CreateControlData creates each field keyed by a parameter id, and every property returns the
 * control stored under that same id. Adding a field therefore needs both an entry there and a
 * getter using the identical id. Values come from the cache when the page control loads, and the
 * page reloads them for each offline data update message.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using Brasatra.PemSpecific.Dtm;
using Fdt;
using Fdt.Dtm;
using Fdt.Types;
using SydaRio.DtmManager.DtmUiMessages;
using Ds = SydaRio.DtmManager.ParameterExposure.DataSource;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class DeviceIdentificationViewModel: PageViewModel
    {
        /// <summary>
        /// Hardware and software versions use Float typing, while serial number, revision and
        /// front-end hardware version use String. The front-end software version and CRC use the
        /// overload without a TextBoxType.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SerialNumberId, TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.HardwareVersionId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SoftwareVersionId,TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SoftwareRevisionId, TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FrontendHardwareVersionId, TextBoxType.String));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FrontendSoftwareVersionId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CrcId));          
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();

        }

        /// <summary>
        /// Base load handling runs before the cache is read into the controls.
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(Ds.Cache);
        }
        
        /// <summary>
        /// Each getter looks up its control by the id used in CreateControlData. An id that was
        /// never added there cannot be found.
        /// </summary>
        public TextBoxControlViewModel SerialNumber
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SerialNumberId); }
        }

        public TextBoxControlViewModel HardwareVersion
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.HardwareVersionId); }
        }
        public TextBoxControlViewModel SoftwareVersion
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SoftwareVersionId); }
        }
        public TextBoxControlViewModel SoftwareRevision
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.SoftwareRevisionId); }
        }
        public TextBoxControlViewModel FrontendHardwareVersion
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.FrontendHardwareVersionId); }
        }
        public TextBoxControlViewModel FrontendSoftwareVersion
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.FrontendSoftwareVersionId); }
        }
        public TextBoxControlViewModel Crc
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.CrcId); }
        }
    

        /// <summary>
        /// Messages other than OfflineDataUpdateMessage only reach the base handler. Each update
        /// message causes a full cache refresh.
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
