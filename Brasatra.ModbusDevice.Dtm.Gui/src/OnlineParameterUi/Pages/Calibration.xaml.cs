/*
 * WPF user control code-behind whose only work is loading its markup-defined layout when
 * constructed.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
    {
    /// <summary>
    /// Interaction logic for Calibration.xaml
    /// </summary>
    public partial class Calibration : UserControl
        {
        public Calibration()
            {
            // Builds the markup's element tree; named elements are null until this runs.
            InitializeComponent();
            }
        }
    }
