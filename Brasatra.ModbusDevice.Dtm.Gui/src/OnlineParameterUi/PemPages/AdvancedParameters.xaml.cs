/*
 * WPF user control code-behind with no logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Zaawansowane ustawienia PEM
    /// </summary>
    public partial class AdvancedParameters : UserControl
    {
        public AdvancedParameters()
        {
            // Builds the visual tree declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
