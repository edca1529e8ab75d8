/*
 * Holds one measurement archive entry: a sequence number, a Date with no year, an average flow and
 * a check byte. An entry is built from decoded values, from an eight-byte raw record, or as an
 * invalid placeholder. The nested Date struct can be compared and printed, and
 * MeasurementDataObject later resolves its year.
 */
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive
{
    [DataContract]
    public class MeasurementArchiveItem
    {
        [DataMember]
        public int Lp
        {
            get;
            set;
        }

        [DataMember]
        public Date TimeStamp
        {
            get;
            set;
        }

        [DataMember]
        public double AverageFlow
        {
            get;
            set;
        }

        [DataMember]
        public byte Crc
        {
            get;
            set;
        }

        public MeasurementArchiveItem(int lp, Date date, double flow, byte crc)
        {
            Lp = lp;
            // Date is a struct, so building it again from its four fields gives the same result as
            // a plain copy.
            TimeStamp = new Date(date.Month, date.Day, date.Hour, date.Minute);
            AverageFlow = flow;
            Crc = crc;
        }

        /// <summary>
        /// Layout from offset: minutes, hours plus the high month bits, day plus the low month
        /// bits, a four-byte float, and a check byte. The code does not check the length, so input
        /// shorter than 8 bytes throws from BitConverter or from the array index.
        /// </summary>
        public MeasurementArchiveItem(int lp, byte[] memory, int offset = 0)
        {
            var minutes = memory[offset++];
            // Low 5 bits give the hour, and bits 5–6 give i; bit 7 is ignored. For example 0x4A
            // gives hour 10 and i = 2.
            var hours = memory[offset] & 0x1F;
            var i = (memory[offset++] >> 5) & 0x03;
            var day = memory[offset] & 0x1F;
            var j = (memory[offset++] >> 5) & 0x03;
            // Month = i·4 + j, which can range from 0 to 15 and is not checked here. For example i
            // = 2 and byte 0x6F (day 15, j = 3) give month 11.
            var month = (i << 2) + j;
            Lp = lp;
            TimeStamp = new Date(month, day, hours, minutes);
            // BitConverter reads the single in machine byte order, and the value widens to double.
            AverageFlow = BitConverter.ToSingle(memory, offset);
            Crc = memory[offset + 4];
        }

        /// <summary>
        /// Placeholder entry with an all-zero Date, a NaN flow and a zero check byte;
        /// MeasurementDataObject turns month 0 into default(DateTime).
        /// </summary>
        public static MeasurementArchiveItem CreateInvalidItem(int lp)
        {
            return new MeasurementArchiveItem(lp, new Date(), double.NaN, 0);
        }

        /// <summary>
        /// Month, day, hour and minute with no year. It serializes as a DataContract.
        /// </summary>
        [DataContract]
        public struct Date : IComparable<Date>
        {
            public Date(int month, int day, int hour, int minute) : this()
            {
                Month = month;
                Day = day;
                Hour = hour;
                Minute = minute;
            }

            [DataMember]
            public int Month
            {
                get;
                set;
            }

            [DataMember]
            public int Day
            {
                get;
                set;
            }

            [DataMember]
            public int Hour
            {
                get;
                set;
            }

            [DataMember]
            public int Minute
            {
                get;
                set;
            }

            /// <summary>
            /// Orders by month, then day, then hour, then minute. With no year, a December entry
            /// sorts after a January one even if the January entry is later in time.
            /// </summary>
            public int CompareTo(Date other)
            {
                int i = Month.CompareTo(other.Month);
                if (i != 0)
                {
                    return i;
                }
                i = Day.CompareTo(other.Day);
                if (i != 0)
                {
                    return i;
                }
                i = Hour.CompareTo(other.Hour);
                return i != 0 ? i : Minute.CompareTo(other.Minute);
            }

            /// <summary>
            /// Each field is padded to two digits, so month 3 and minute 5 print as 03 and 05.
            /// </summary>
            public override string ToString() => $"{Month:00}-{Day:00} {Hour:00}:{Minute:00}";
        }
    }
}
