/*
 * Code-behind of the analog output calibration view: its constructor only loads the XAML markup,
 * with no logic of its own.
 */
using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for AnalogOutputCalib.xaml
    /// </summary>
    public partial class AnalogOutputCalib : UserControl
    {
        public AnalogOutputCalib()
        {
            InitializeComponent();
        }
    }
}
