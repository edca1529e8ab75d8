using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Other settings page of the Mpc electronics; it shows its title only.
    /// </summary>
    public class MpcOthersViewModel : PageViewModel
    {
    }
}
