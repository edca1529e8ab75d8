using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.MpcPages
{
    /// <summary>
    /// Logika interakcji dla klasy Parameters.xaml
    /// </summary>
    public partial class Parameters : UserControl
    {
        public Parameters()
        {
            // Loads Parameters.xaml and sets the ThisControl field, which stays null before this
            // call.
            InitializeComponent();
        }
    }
}
