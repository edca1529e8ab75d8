// Stand-in for the DTM framework's radio button group control (SydaRio.DtmManager.Gui.Controls), written from its callers.
using System.Windows.Controls;

namespace SydaRio.DtmManager.Gui.Controls
{
    /// <summary>Shows the items of a parameter control as a group of buttons.</summary>
    public class ParameterRadioButtonsControl : ItemsControl
    {
    }
}
