/*
 * Holds the points of three chart series, each in its own collection created in the constructor.
 * AddPoints sorts incoming MeasureModel items into the series by their Id.
 */
using Brasatra.SharedLib.Dtm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.MpcPages
{
    public class PlotViewModel
    {
        public PlotViewModel()
        {
            InitializeSeries();
        }

        public Collection<MeasureModel> LineSeriesCollection1 { get; set; }

        public Collection<MeasureModel> LineSeriesCollection2 { get; set; }

        public Collection<MeasureModel> LineSeriesCollection3 { get; set; }

        private void InitializeSeries()
        {
            LineSeriesCollection1 = new Collection<MeasureModel>();
            LineSeriesCollection2 = new Collection<MeasureModel>();
            LineSeriesCollection3 = new Collection<MeasureModel>();
        }

        /// <summary>
        /// Items with Id 0, 1 or 2 go to series 1, 2 or 3, and any other Id is ignored; for Ids [0,
        /// 2, 5], one point each goes to series 1 and 3 and the third is dropped. A null list
        /// throws when the loop begins.
        /// </summary>
        public void AddPoints(List<MeasureModel> values)
        {
            foreach (MeasureModel model in values)
            {
                switch (model.Id)
                {
                    case 0:
                        LineSeriesCollection1.Add(model);
                        break;
                    case 1:
                        LineSeriesCollection2.Add(model);
                        break;
                    case 2:
                        LineSeriesCollection3.Add(model);
                        break;
                }
            }
        }
    }
}
