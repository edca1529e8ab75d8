/*
 * Immutable view of one measurement row with a full DateTime. It is built either from a
 * MeasurementArchiveItem, whose year-less Date is resolved against the local clock, or directly
 * from an id, a time and a flow.
 */
using System;

namespace Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive
{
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
            // The year is the latest one, not after the current clock, in which the stored date exists.
            // A zeroed Date (month 0), as from CreateInvalidItem, or an impossible date gives default(DateTime).
            TimeStamp = ToTimeStamp(date.Month, date.Day, date.Hour, date.Minute);
            AverageFlow = measurement.AverageFlow;
        }

        private static DateTime ToTimeStamp(int month, int day, int hour, int minute)
        {
            // The check uses 2000, a leap year, so 29 February passes here and the loop below
            // places it only in a leap year.
            if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(2000, month)
                || hour < 0 || hour > 23 || minute < 0 || minute > 59)
                return default(DateTime);
            var now = DateTime.Now;
            // The search runs back from the current year, skipping years where the day does not
            // exist. It always ends within eight years because valid fields always fit some leap
            // year. For example, with a stored month 11 and the clock in March, the first
            // candidate is in the future, so the previous year's date is returned.
            for (int year = now.Year; ; year--)
            {
                if (day > DateTime.DaysInMonth(year, month))
                    continue;
                var candidate = new DateTime(year, month, day, hour, minute, 0);
                if (candidate <= now)
                    return candidate;
            }
        }

        /// <summary>
        /// The DateTime is taken exactly as given, with no year resolution.
        /// </summary>
        public MeasurementDataObject(int id, DateTime data, double flow)
        {
            Lp = id;
            TimeStamp = data;
            AverageFlow = flow;
        }
    }
}
