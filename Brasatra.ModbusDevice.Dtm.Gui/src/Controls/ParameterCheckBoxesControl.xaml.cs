/*
 * Reuses the radio-button parameter control unchanged under a check-box name.
 */
using System.Windows;
using System.Windows.Controls;
using SydaRio.DtmManager.Gui.Controls;
using SydaRio.DtmManager.Parameter;

namespace Brasatra.ModbusDevice.Dtm.Gui.Controls
{
    public class ParameterCheckBoxesControl : ParameterRadioButtonsControl
    {
    }
}
