using Brasatra.SharedLib.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Sensor trim page of the Mpc electronics: it opens the SetPvZero popup.
    /// </summary>
    public class SensorTrimViewModel : HartPageViewModel
    {
        public SensorTrimViewModel()
        {
            SetPvZeroCommand = OpenPopupCommand("SetPvZero");
        }

        public CommandHandler SetPvZeroCommand { get; }
    }
}
