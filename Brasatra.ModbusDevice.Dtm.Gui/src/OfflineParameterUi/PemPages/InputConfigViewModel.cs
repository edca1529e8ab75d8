/*
 * Backs the input configuration page in the same way as the analog output page. Three controls
 * tied to parameter ids are registered in CreateControlData and read back by id through the
 * properties. The delay is entered as an Integer.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using Brasatra.PemSpecific.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class InputConfigViewModel : PageViewModel
    {
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.InputEnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.InputModeId));
            // The Integer type limits the delay to whole numbers, unlike the Float fields on the
            // analog output page.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.DelayId, TextBoxType.Integer));
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData();
        }

        public CheckBoxControlViewModel InputEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.InputEnabledId); }
        }
        public ComboBoxControlViewModel InputMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.InputModeId); }
        }
        public TextBoxControlViewModel Delay
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.DelayId); }
        }
    }
}
