using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Alarm configuration page of the Mpt electronics; no first-commit file implies its content, so it has its title only.
    /// </summary>
    public class MptAlarmConfigViewModel : PageViewModel
    {
    }
}
