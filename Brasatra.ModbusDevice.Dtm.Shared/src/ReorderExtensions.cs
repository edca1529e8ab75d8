/*
 * Rearranges bytes inside each four-byte group using a four-entry index pattern, given directly or
 * as marker bytes mapped to indexes.
 */
using System.Linq;

namespace Brasatra.ModbusDevice.Dtm.Shared
{
    public static class ReorderExtensions
    {
        public static byte[] Reorder(this byte[] bytes, int[] indexs)
        {
            return bytes.Select((b, i) =>
            {
                // The group start (i with its low two bits cleared) is added to the pattern index;
                // with {3,2,1,0}, i = 5 reads bytes[6].
                int index = indexs[i % 4] + (i & ~0b00000011);
                if (bytes.Length <= index) { return (byte)0; }
                return bytes[index];
            }).ToArray();
        }

        public static byte[] Reorder(this byte[] bytes, byte[] pattern)
        {
            // Any zero marker byte returns the input unchanged.
            if (pattern.Any(v => v == 0x00)) { return bytes; }
            return bytes.Reorder(pattern.AsIndexs());
        }

        internal static int[] AsIndexs(this byte[] pattern)
        {
            return new int[] { pattern[0].AsIndex(), pattern[1].AsIndex(), pattern[2].AsIndex(), pattern[3].AsIndex() };
        }

        private static int AsIndex(this byte pattern)
        {
            return pattern switch
            {
                0B00110011 => 2,
                0B00100010 => 1,
                0B00010001 => 0,
                _ => 3,
            };
        }
    }
}
