/*
 * Shows five identification values of the device as integer text boxes, built from one id list.
 * The inherited page reads them from the device each time the page loads. No cycle time is passed
 * to the base constructor, so the timer is never armed and the values are not re-read while the
 * page stays open.
 */
using Brasatra.HartUniversal.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Identification page: the revisions and the device id of command 0, read from the device
    /// when the page loads.
    /// </summary>
    public class DeviceIdentificationViewModel : HartPageViewModel
    {
        /// <summary>
        /// Each id here yields one control in CreateControlData, and the properties below fetch
        /// those same controls by id.
        /// </summary>
        private static readonly string[] Ids = { ParameterIds.UniversalRevisionId, ParameterIds.DeviceRevisionId, ParameterIds.SoftwareRevisionId, ParameterIds.HardwareRevisionId, ParameterIds.DeviceIdentificationNumberId };

        public TextBoxControlViewModel UniversalRevision => GetControlById<TextBoxControlViewModel>(ParameterIds.UniversalRevisionId);

        public TextBoxControlViewModel DeviceRevision => GetControlById<TextBoxControlViewModel>(ParameterIds.DeviceRevisionId);

        public TextBoxControlViewModel SoftwareRevision => GetControlById<TextBoxControlViewModel>(ParameterIds.SoftwareRevisionId);

        public TextBoxControlViewModel HardwareRevision => GetControlById<TextBoxControlViewModel>(ParameterIds.HardwareRevisionId);

        public TextBoxControlViewModel DeviceIdentificationNumber => GetControlById<TextBoxControlViewModel>(ParameterIds.DeviceIdentificationNumberId);

        protected override void CreateControlData()
        {
            foreach (string id in Ids)
            {
                // The integer type applies to every id, so the revisions and the identification
                // number all show as whole numbers.
                ControlData.Add(new TextBoxControlViewModel(id, TextBoxType.Integer));
            }
        }
    }
}
