// Stand-in for the WPF plot control of OxyPlot.Wpf (not served here), drawn through the OxyPlot.Core plot model.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using OxyPlot;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// The plot control of the chart views; it shows the <see cref="Model"/> of OxyPlot.Core.
    /// </summary>
    public class Plot : Control
    {
        /// <summary>
        /// The plot model shown.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(Plot), new PropertyMetadata(null));

        /// <summary>
        /// The plot model shown.
        /// </summary>
        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Redraws the plot; with <paramref name="updateData"/> the series read their data again.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            Model?.InvalidatePlot(updateData);
            InvalidateVisual();
        }
    }

    /// <summary>
    /// A column series of a <see cref="Plot"/>.
    /// </summary>
    public class ColumnSeries : ItemsControl
    {
    }
}
