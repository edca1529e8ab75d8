using Brasatra.SharedLib.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Write protection page: it opens the ChangeProtectCode popup.
    /// </summary>
    public class ProtectionViewModel : HartPageViewModel
    {
        public ProtectionViewModel()
        {
            ChangeProtectCodeCommand = OpenPopupCommand("ChangeProtectCode");
        }

        public CommandHandler ChangeProtectCodeCommand { get; }
    }
}
