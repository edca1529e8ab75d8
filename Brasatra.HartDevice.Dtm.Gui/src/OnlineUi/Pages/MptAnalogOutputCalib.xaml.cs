/*
 * Code-behind of the Mpt analog output calibration view: its constructor only loads the XAML
 * markup, with nothing else.
 */
using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for MptAnalogOutputCalib.xaml
    /// </summary>
    public partial class MptAnalogOutputCalib : UserControl
    {
        public MptAnalogOutputCalib()
        {
            InitializeComponent();
        }
    }
}
