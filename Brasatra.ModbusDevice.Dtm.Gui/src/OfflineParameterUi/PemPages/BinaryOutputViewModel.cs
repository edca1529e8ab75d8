/*
 * Defines the offline parameter page for two binary outputs, each with the same five settings: an
 * enabled flag, a mode, a float parameter, an integer delay and a polarity. CreateControlData
 * registers one control per parameter id, and the properties read each control back by that same
 * id for binding. Initialization only refreshes the page summary state, and the control values are
 * loaded from the cache once the page control is loaded.
 */
using Brasatra.PemSpecific.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class BinaryOutputViewModel : PageViewModel
    {
        #region C O N S T A N T S

        #endregion

        #region V A R I A B L E S

        #endregion

        #region P U B L I C

        #region Controls Data

        /// <summary>
        /// Output 1 and output 2 use the same control kinds in the same order. A setting added for
        /// one output should also be added for the other and given a matching property below, with
        /// the same id in both places so the lookup finds it.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.BinaryOutput1EnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BinaryOutput1ModeId));
            // The TextBoxType is the only difference between the two text boxes of each output:
            // Float for the parameter and Integer for the delay.
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.BinaryOutput1ParamId, TextBoxType.Float)); //4
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.BinaryOutput1DelayId, TextBoxType.Integer));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BinaryOutput1PolarityId));

            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.BinaryOutput2EnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BinaryOutput2ModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.BinaryOutput2ParamId, TextBoxType.Float));//4
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.BinaryOutput2DelayId, TextBoxType.Integer));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.BinaryOutput2PolarityId));
        }

        #endregion //Controls Data

        #region Properties

        /// <summary>
        /// Each getter looks the control up again on every read instead of caching it, so it
        /// returns whatever is registered under the id at that moment.
        /// </summary>
        public CheckBoxControlViewModel BinaryOutput1Enabled { get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.BinaryOutput1EnabledId); } }
        public ComboBoxControlViewModel BinaryOutput1Mode { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BinaryOutput1ModeId); } }
        public TextBoxControlViewModel BinaryOutput1Param { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.BinaryOutput1ParamId); } }
        public TextBoxControlViewModel BinaryOutput1Delay { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.BinaryOutput1DelayId); } }
        public ComboBoxControlViewModel BinaryOutput1Polarity { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BinaryOutput1PolarityId); } }

        public CheckBoxControlViewModel BinaryOutput2Enabled { get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.BinaryOutput2EnabledId); } }
        public ComboBoxControlViewModel BinaryOutput2Mode { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BinaryOutput2ModeId); } }
        public TextBoxControlViewModel BinaryOutput2Param { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.BinaryOutput2ParamId); } }
        public TextBoxControlViewModel BinaryOutput2Delay { get { return GetControlById<TextBoxControlViewModel>(ParameterIds.BinaryOutput2DelayId); } }
        public ComboBoxControlViewModel BinaryOutput2Polarity { get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.BinaryOutput2PolarityId); } }

        #endregion // Properties

        #endregion //PUBLIC

        #region P R O T E C T E D

        #region Base class extension

        /// <summary>
        /// Only the summary state is refreshed here, and control values are loaded later in
        /// PageControlLoaded.
        /// </summary>
        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
        }

        /// <summary>
        /// The base handling runs first, and then every control's value is reloaded from
        /// DataSource.Cache each time the page control is loaded.
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(DataSource.Cache);
        }
        #endregion //Base class extension

        #endregion //PROTECTED

        #region P R I V A T E

       

        #endregion // PRIVATE
    }
}
