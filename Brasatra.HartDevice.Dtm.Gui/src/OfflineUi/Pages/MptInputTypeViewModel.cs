using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OfflineUi.Pages
{
    /// <summary>
    /// Input type page of the temperature transmitters; it shows its title only.
    /// </summary>
    public class MptInputTypeViewModel : PageViewModel
    {
    }
}
