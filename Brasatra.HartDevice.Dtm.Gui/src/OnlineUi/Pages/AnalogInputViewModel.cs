using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Analog input page (range, units, damping); no first-commit file implies its content, so it has its title only.
    /// </summary>
    public class AnalogInputViewModel : PageViewModel
    {
    }
}
