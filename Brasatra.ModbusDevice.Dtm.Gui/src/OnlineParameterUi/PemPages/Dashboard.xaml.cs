/*
 * WPF code-behind whose constructor only loads the view declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Brasatra.SharedLib.Dtm.Gui.Converter;



namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard
    {

        public Dashboard()
        {
            // Builds the XAML element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
