/*
 * Code-behind for the chart view that limits how often the OxyPlot control named OxyChart redraws.
 * While the control is loaded it handles WPF's per-frame Rendering event and refreshes the plot at
 * most about once per second, timed by a stopwatch started in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    /// <summary>
    /// Interaction logic for ChartPage.xaml
    /// </summary>
    public partial class ChartPage : UserControl
    {
        private long lastUpdateMilliSeconds;
        private Stopwatch stopwatch = new Stopwatch();

        public ChartPage()
        {
            Loaded += (s, e) =>
            {
                // Removing the handler before adding it keeps a single subscription if Loaded is
                // raised again without an Unloaded in between.
                CompositionTarget.Rendering -= CompositionTargetRendering;
                CompositionTarget.Rendering += CompositionTargetRendering;
            };
            Unloaded += (s, e) => CompositionTarget.Rendering -= CompositionTargetRendering;
            stopwatch.Start();
            InitializeComponent();
        }

        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            // Frames arriving within 1000 ms of the last refresh return at once; with the last
            // refresh at 3000 ms, the first frame after 4000 ms redraws and records its own time.
            if (stopwatch.ElapsedMilliseconds > lastUpdateMilliSeconds + 1000)
            {
                OxyChart.InvalidatePlot(true);
                lastUpdateMilliSeconds = stopwatch.ElapsedMilliseconds;
            }
        }
    }
}
