/*
 * Holds one event archive entry: a sequence number given by the caller, a timestamp, event type
 * and parameter codes, and a check byte. An entry is built either from values already decoded or
 * by unpacking an eight-byte raw record, and it serializes as a DataContract. Neither constructor
 * sets TypeTranslated.
 */
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.EventArchive
{
    [DataContract]
    public class EventArchiveItem
    {
        [DataMember]
        public int Lp
        {
            get;
            set;
        }

        [DataMember]
        public DateTime DateTime
        {
            get;
            set;
        }

        [DataMember]
        public EventType Type
        {
            get;
            set;
        }

        [DataMember]
        public string TypeTranslated
        {
            get;
            set;
        }

        [DataMember]
        public EventParameter Parameter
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

        public EventArchiveItem(int lp, DateTime dt, EventType type, EventParameter parameter, byte crc)
        {
            Lp = lp;
            DateTime = dt;
            Type = type;
            Parameter = parameter;
            Crc = crc;
        }

        /// <summary>
        /// Record layout from offset: seconds, minutes, hours, day with the low year bits, month
        /// with the high year bits, type, parameter, check byte.
        /// </summary>
        public EventArchiveItem(int lp, byte[] memory, int offset = 0)
        {
            if (memory.Length - offset < 8)
            {
                throw new ArgumentException(nameof(memory));
            }

            Lp = lp;
            var seconds = memory[offset++]; // 1
            var minutes = memory[offset++]; // 2
            var hours = memory[offset++]; // 3

            // Byte 3 holds the day in its low 5 bits, and its top 3 bits give j, the low part of
            // the year offset.
            var day = memory[offset] & 0x1F; // 4
            var j = (memory[offset++] >> 5) & 0x07;

            // Byte 4 holds the month in its low nibble, and its high nibble shifted left by 3
            // gives i. For example 0x23 gives month 3 and i = 16, and with j = 5 the year is 2000
            // + 21.
            var month = (memory[offset] & 0x0F); // 5
            var i = (memory[offset++] >> 4) << 3;

            var year = i + j + 2000;

            // A zero day or month, or a time field out of range, makes DateTime throw, and the
            // timestamp then falls back to default(DateTime).
            try
            {
                DateTime = new DateTime(year, month, day, hours, minutes, seconds);
            }
            catch (ArgumentOutOfRangeException)
            {
                DateTime = new DateTime();
            }

            // Each byte is cast as it is, so a code outside the enum stays an unnamed number.
            Type = (EventType)memory[offset++];
            Parameter = (EventParameter)memory[offset++];
            Crc = memory[offset];
        }
    }
}
