/*
 * WPF user control code-behind that only loads its XAML-defined alarm view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for AlarmList.xaml
    /// </summary>
    public partial class AlarmList : UserControl
    {
        public AlarmList()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}
