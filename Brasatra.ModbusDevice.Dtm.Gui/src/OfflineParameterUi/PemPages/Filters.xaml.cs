namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Filters.xaml
    /// </summary>
    public partial class Filters : UserControl {
        public Filters() {
            // Loads Filters.xaml and sets ThisControl; without this call the page shows nothing.
            InitializeComponent();
        }
    }
} // end of namespace
