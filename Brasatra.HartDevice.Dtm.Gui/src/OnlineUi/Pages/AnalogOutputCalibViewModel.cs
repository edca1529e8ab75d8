using Brasatra.HartUniversal.Dtm;
using Brasatra.SharedLib.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Analog output calibration page: it opens the LoopTest popup (the loop current and the
    /// fixed current to set) and the DA_Trim popup.
    /// </summary>
    public class AnalogOutputCalibViewModel : HartPageViewModel
    {
        public AnalogOutputCalibViewModel()
        {
            LoopTestCommand = OpenPopupCommand("LoopTest", ParameterIds.PrimaryVariableLoopCurrentId, ParameterIds.FixedCurrentId);
            DA_TrimCommand = OpenPopupCommand("DA_Trim");
        }

        public CommandHandler LoopTestCommand { get; }

        public CommandHandler DA_TrimCommand { get; }
    }
}
