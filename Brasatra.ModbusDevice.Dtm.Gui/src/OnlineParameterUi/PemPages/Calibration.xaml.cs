/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    ///     Interaction logic for Calibration.xaml
    /// </summary>
    public partial class Calibration : UserControl
    {
        public Calibration()
        {
            // Loads the XAML layout; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
