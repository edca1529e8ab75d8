using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Alarm configuration page of the Mpt electronics; it shows its title only.
    /// </summary>
    public class MptAlarmConfigViewModel : PageViewModel
    {
    }
}
