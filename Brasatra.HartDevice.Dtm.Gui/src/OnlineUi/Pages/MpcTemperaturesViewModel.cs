using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Temperatures page of the Mpc electronics; no first-commit file implies its content, so it has its title only.
    /// </summary>
    public class MpcTemperaturesViewModel : PageViewModel
    {
    }
}
