using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Alarms configuration page of the Mpc electronics; no first-commit file implies its content, so it has its title only.
    /// </summary>
    public class AlarmsConfigViewModel : PageViewModel
    {
    }
}
