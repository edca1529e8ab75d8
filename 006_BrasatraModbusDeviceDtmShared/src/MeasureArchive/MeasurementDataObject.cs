using System;

namespace Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive
{
    /// <summary>
    /// UI-side view of a flow record with a full DateTime.
    /// </summary>
    public struct MeasurementDataObject
    {
        public int Lp
        {
            get;
        }

        public DateTime TimeStamp
        {
            get;
        }

        public double AverageFlow
        {
            get;
        }


        public MeasurementDataObject(MeasurementArchiveItem measurement)
        {
            var date = measurement.TimeStamp;

            Lp = measurement.Lp;
            // The year is taken from the current clock, so records from last year get this year's
            // date. A zeroed Date (month 0), as from CreateInvalidItem, or an impossible date
            // makes this constructor throw ArgumentOutOfRangeException.
            TimeStamp = new DateTime(DateTime.Now.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
            AverageFlow = measurement.AverageFlow;
        }

        public MeasurementDataObject(int id, DateTime data, double flow)
        {
            Lp = id;
            TimeStamp = data;
            AverageFlow = flow;
        }
    }
}
