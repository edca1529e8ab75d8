/*
 * Code-behind for a WPF user control: the constructor creates an OxyPlot ColumnSeries and then
 * builds the visual tree declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Fdt.Dtm;
using OxyPlot.Wpf;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi
{
    /// <summary>
    /// Interaction logic for OfflineParameterUi.xaml
    /// </summary>
    public partial class OfflineParameterUi : UserControl
    {
        #region Constructors

        public OfflineParameterUi()
        {
	        new ColumnSeries();
	        InitializeComponent();
        }

        #endregion
    }
}
