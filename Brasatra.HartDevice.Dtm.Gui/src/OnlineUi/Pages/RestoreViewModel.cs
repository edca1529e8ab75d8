using Brasatra.SharedLib.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Restore page: it opens the ResetDevice and ResetFlag popups.
    /// </summary>
    public class RestoreViewModel : HartPageViewModel
    {
        public RestoreViewModel()
        {
            ResetDeviceCommand = OpenPopupCommand("ResetDevice");
            ResetFlagCommand = OpenPopupCommand("ResetFlag");
        }

        public CommandHandler ResetDeviceCommand { get; }

        public CommandHandler ResetFlagCommand { get; }
    }
}
