namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Analog output calibration page of the Mpt and Msp electronics: the same popups as the Mpc
    /// page.
    /// </summary>
    public class MptAnalogOutputCalibViewModel : AnalogOutputCalibViewModel
    {
    }
}
