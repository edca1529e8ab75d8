/*
 * Backs the Modbus settings page. CreateControlData registers an enable check box, an Integer
 * address box and combo boxes for baud rate, mode and data format, each tied to its parameter id,
 * and the properties fetch them back by that id on each get. Initialization refreshes the page
 * summary, and loading the page control runs the base step and then refreshes the control data.
 */
using SydaRio.DtmManager.Gui.ViewModel;
using Brasatra.PemSpecific.Dtm;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class ModbusViewModel : PageViewModel
    {
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.ModbusEnabledId));
            // The address is an Integer text box, so only whole numbers are taken; no item lists
            // are built here for the three combo boxes, unlike the PWM mode list on the pulse
            // output page.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.ModbusAddressId, TextBoxType.Integer));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BaudRateId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.ModbusModeId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.DataFormatId));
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

        public CheckBoxControlViewModel ModbusEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.ModbusEnabledId); }
        }
        public TextBoxControlViewModel ModbusAddress
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.ModbusAddressId); }
        }
        public ComboBoxControlViewModel BaudRate
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BaudRateId); }
        }
        public ComboBoxControlViewModel ModbusMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.ModbusModeId); }
        }
        public ComboBoxControlViewModel DataFormat
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.DataFormatId); }
        }
    }
}
