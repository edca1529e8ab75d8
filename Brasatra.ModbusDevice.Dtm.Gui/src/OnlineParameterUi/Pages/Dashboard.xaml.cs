/*
 * WPF user control code-behind that adds no logic beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages
{
    /// <summary>
    /// Dashboard
    /// </summary>
    public partial class Dashboard : UserControl
    {
        public Dashboard()
        {
            InitializeComponent();
        }
    }
}
