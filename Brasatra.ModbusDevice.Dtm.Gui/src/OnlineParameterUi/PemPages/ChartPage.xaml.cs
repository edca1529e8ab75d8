/*
 * Redraws the OxyPlot chart declared in XAML about once a second, by hooking the per-frame
 * CompositionTarget.Rendering event while the control is loaded.
 */
namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Diagnostics;
    using System.Windows.Markup;
    using System.Windows.Threading;


    /// <summary>
    /// Interaction logic for ChartPage.xaml
    /// </summary>
    public partial class ChartPage : UserControl
    {
        private long lastUpdateMilliSeconds = 0;
        private Stopwatch stopwatch = new Stopwatch();

        public ChartPage()
        {
            CompositionTarget.Rendering += this.CompositionTargetRendering;
            this.Loaded += (s, e) =>
            {
                // Removing the handler before adding it keeps exactly one subscription, both right
                // after the constructor's subscription and on later reloads.
                CompositionTarget.Rendering -= this.CompositionTargetRendering;
                CompositionTarget.Rendering += this.CompositionTargetRendering;
            };
            // Rendering is a static event, so this unsubscribe stops frame callbacks and the
            // reference held to an unloaded page.
            this.Unloaded += (s, e) => CompositionTarget.Rendering -= this.CompositionTargetRendering;
            stopwatch.Start();
            InitializeComponent();
        }


        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            // invalidate plot every second
            if (stopwatch.ElapsedMilliseconds > lastUpdateMilliSeconds + 1000)
            {
                // Passing true makes OxyPlot update its data before redrawing. For example, with
                // the last update at 0 ms, a frame at 1001 ms redraws and stores 1001, and the
                // next redraw comes after 2001 ms.
                OxyChart.InvalidatePlot(true);
                lastUpdateMilliSeconds = stopwatch.ElapsedMilliseconds;
            }
        }
    }
}
