/*
 * Creates a text box control for each of the page's five live values and exposes each one through
 * a property that looks it up by its parameter id. The ids that CreateControlData registers and
 * the ids the properties ask for must therefore stay the same.
 */
using Brasatra.HartUniversal.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Live process values page: the four dynamic variables and the loop current (command 3),
    /// re-read from the device about once a second while the page is loaded.
    /// </summary>
    public class ProcessVariablesViewModel : HartPageViewModel
    {
        public ProcessVariablesViewModel() : base(1000)
        {
        }

        public TextBoxControlViewModel PrimaryVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableId);

        public TextBoxControlViewModel SecondaryVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.SecondaryVariableId);

        public TextBoxControlViewModel ThirdVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.ThirdVariableId);

        public TextBoxControlViewModel FourthVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.FourthVariableId);

        public TextBoxControlViewModel PrimaryVariableLoopCurrent => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableLoopCurrentId);

        protected override void CreateControlData()
        {
            // Each property above looks up one of these five ids, so a change to either list must
            // be made in both.
            foreach (string id in new[] { ParameterIds.PrimaryVariableId, ParameterIds.SecondaryVariableId, ParameterIds.ThirdVariableId, ParameterIds.FourthVariableId, ParameterIds.PrimaryVariableLoopCurrentId })
            {
                // Every value, the loop current included, gets the same text box type.
                ControlData.Add(new TextBoxControlViewModel(id, TextBoxType.ValueFormat5));
            }
        }
    }
}
