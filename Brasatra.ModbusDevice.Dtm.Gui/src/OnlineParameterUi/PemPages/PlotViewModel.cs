/*
 * Keeps three point collections for line series and sorts incoming measurements into them by Id:
 * Id 0, 1 and 2 go to series 1, 2 and 3. Plain Collection instances raise no change notifications
 * when points are added. Replacing a collection through its setter does not notify either.
 */
using Brasatra.PemSpecific.Dtm;
using Brasatra.SharedLib.Dtm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class PlotViewModel
    {
        public PlotViewModel()
        {
            InitializeSeries();
        }

        void InitializeSeries()
        {
            LineSeriesCollection1 = new Collection<MeasureModel>();
            LineSeriesCollection2 = new Collection<MeasureModel>();
            LineSeriesCollection3 = new Collection<MeasureModel>();
        }

        /// <summary>
        /// Points keep their input order within each series. Nothing is ever removed, so the series
        /// grow with each call.
        /// </summary>
        public void AddPoints(List<MeasureModel> values)
        {
            foreach (var item in values)
            {
                switch (item.Id)
                {
                    case 0:
                        LineSeriesCollection1.Add(item);
                        break;
                    case 1:
                        LineSeriesCollection2.Add(item);
                        break;
                    case 2:
                        LineSeriesCollection3.Add(item);
                        break;
                    // Any other Id, such as 3 or -1, is dropped without error.
                    default:
                        break;
                }
            }
        }

        public Collection<MeasureModel> LineSeriesCollection1 { get; set; }
        public Collection<MeasureModel> LineSeriesCollection2 { get; set; }
        public Collection<MeasureModel> LineSeriesCollection3 { get; set; }

    }
}
