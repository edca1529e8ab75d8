/*
 * Backs the analog output settings page. CreateControlData registers seven controls in
 * ControlData, each tied to one parameter id, and each public property fetches its control again
 * by that same id through GetControlById, so the view binds to the properties while ControlData
 * holds the controls. Initialization refreshes the page summary state. Loading the page control
 * runs the base step and then refreshes the control data.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using Brasatra.PemSpecific.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class AnalogOutputViewModel : PageViewModel
    {
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.CurrentLoopEnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.CurrentLoopModeId));
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.CurrentLoopAlarmEnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.CurrentLoopAlarmId));
            // The alarm value and the two flow values for 4 mA and 20 mA are Float text boxes, so
            // they take decimal values rather than whole numbers.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.UserAlarmValueId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FlowFor4mAId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.FlowFor20mAId, TextBoxType.Float));
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }
        public override void PageControlLoaded()
        {
            // The base handling runs first and RefreshControlData runs after it.
            base.PageControlLoaded();
            RefreshControlData();
        }

        /// <summary>
        /// Each property below looks up ControlData by id on every get rather than keeping the
        /// control in a field.
        /// </summary>
        public CheckBoxControlViewModel CurrentLoopEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.CurrentLoopEnabledId); }
        }
        public ComboBoxControlViewModel CurrentLoopMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.CurrentLoopModeId); }
        }
        public CheckBoxControlViewModel CurrentLoopAlarmEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.CurrentLoopAlarmEnabledId); }
        }
        public ComboBoxControlViewModel CurrentLoopAlarm
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.CurrentLoopAlarmId); }
        }
        public TextBoxControlViewModel UserAlarmValue
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.UserAlarmValueId); }
        }
        public TextBoxControlViewModel FlowFor4mA
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.FlowFor4mAId); }
        }
        public TextBoxControlViewModel FlowFor20mA
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.FlowFor20mAId); }
        }
    }
}
