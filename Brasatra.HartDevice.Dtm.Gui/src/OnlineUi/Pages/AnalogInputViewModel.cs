using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Analog input page (range, units, damping); it shows its title only.
    /// </summary>
    public class AnalogInputViewModel : PageViewModel
    {
    }
}
