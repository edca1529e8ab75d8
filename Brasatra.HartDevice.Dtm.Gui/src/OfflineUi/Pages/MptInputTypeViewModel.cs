using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OfflineUi.Pages
{
    /// <summary>
    /// Input type page of the temperature transmitters; no first-commit file implies its
    /// content, so it has its title only.
    /// </summary>
    public class MptInputTypeViewModel : PageViewModel
    {
    }
}
