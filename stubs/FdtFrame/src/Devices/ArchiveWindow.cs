// Stand-in for the archive memory of a Brasatra PEM flow meter, paged through two holding-register
// windows (see ModbusDeviceSimulator).
using System.Collections.Generic;

namespace FdtFrame.Devices
{
    /// <summary>
    /// An archive paged through the holding registers: the 1-based number of the first record
    /// (32-bit, high word first) is written at the index register, and the 32 registers from the
    /// page register then hold 8 records of 8 bytes from that one on. A missing record reads as
    /// 0xFF bytes (an empty slot).
    /// </summary>
    internal sealed class ArchiveWindow
    {
        #region Constants

        internal const int RecordsPerPage = 8;
        internal const int RecordSize = 8;
        internal const int PageRegisters = RecordsPerPage * RecordSize / 2;

        // The device sends each record as two 32-bit words with the words swapped: register 0 of a
        // record holds record bytes 2-3, register 1 bytes 0-1, register 2 bytes 6-7, register 3 bytes
        // 4-5 (low byte first); the DTM undoes this with its { 0x33, 0x44, 0x11, 0x22 } reorder.
        private static readonly int[] LowByteOfRegister = { 2, 0, 6, 4 };

        #endregion

        internal ArchiveWindow(int indexRegister, int pageRegister, int countRegister)
        {
            IndexRegister = indexRegister;
            PageRegister = pageRegister;
            CountRegister = countRegister;
        }

        /// <summary>Gets the first of the two registers that select the first record of the page.</summary>
        internal int IndexRegister { get; }

        /// <summary>Gets the first register of the page.</summary>
        internal int PageRegister { get; }

        /// <summary>Gets the first of the two registers that hold the record count.</summary>
        internal int CountRegister { get; }

        /// <summary>Gets the records (8 bytes each) by their 1-based number.</summary>
        internal SortedDictionary<int, byte[]> Records { get; } = new SortedDictionary<int, byte[]>();

        internal bool ContainsPageRegister(int address)
        {
            return address >= PageRegister && address < PageRegister + PageRegisters;
        }

        internal ushort ReadPageRegister(int address, IDictionary<int, ushort> holding)
        {
            var first = (int)(((uint)holding[IndexRegister] << 16) | holding[IndexRegister + 1]);
            var offset = address - PageRegister;
            if (!Records.TryGetValue(first + offset / 4, out var record))
            {
                return 0xFFFF;
            }

            var low = LowByteOfRegister[offset % 4];
            return (ushort)(record[low] | (record[low + 1] << 8));
        }
    }
}
