using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.MpcPages
{
    /// <summary>
    /// Logika interakcji dla klasy Lcd.xaml
    /// </summary>
    public partial class Lcd : UserControl
    {
        public Lcd()
        {
            // Loads Lcd.xaml and sets the ThisControl field, which stays null before this call.
            InitializeComponent();
        }
    }
}
