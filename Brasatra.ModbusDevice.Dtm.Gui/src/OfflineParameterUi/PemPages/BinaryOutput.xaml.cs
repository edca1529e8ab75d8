namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages {
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BinaryOutput.xaml
    /// </summary>
    public partial class BinaryOutput : UserControl {
        public BinaryOutput() {
            // Loads BinaryOutput.xaml; ThisControl and layout bindings depend on this call having
            // run.
            InitializeComponent();
        }
    }
} // end of namespace
