/*
 * Converts between Modbus register arrays and display values: half-second counters to day/time
 * text, integers to hex, and ASCII text or four-digit PINs. The text and PIN readers extract the
 * field through ExtractParameterData, swap each byte pair and reverse the whole buffer with
 * SwapBytes before decoding. The matching writers size their output in whole 16-bit registers from
 * bitLength, apply the same two steps and pack the bytes into registers, so a change to the byte
 * order on one side has to be mirrored on the other.
 */
using System;
using System.Linq;
using System.Text;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.Utils;

namespace Brasatra.PemSpecific.Dtm
{
    public static class ModbusConverters
    {
        /// <summary>
        /// The raw value counts half-seconds, so it is halved before becoming a TimeSpan. Example:
        /// 172801 gives 86400.5 s and prints "1 dni 0:00:00", since Seconds drops the half.
        /// </summary>
        public static string ConvertToTimeSpan(ushort[] rawData, int bitPosition, int bitLength)
        {
            var t = TimeSpan.FromSeconds(ModbusMappingConverters.ConvertToInt32(rawData, bitPosition, bitLength) * 0.5);
            return string.Format("{0} dni {1}:{2:00}:{3:00}", t.Days, t.Hours, t.Minutes, t.Seconds);
        }
        public static ushort[] ConvertFromTimeSpan(string value, int bitPosition, int bitLength)
        {
            return new ushort[2];
        }
        /// <summary>
        /// Unsigned 32-bit value in upper-case hex with no prefix or padding, so 255 gives "FF".
        /// </summary>
        public static string ConvertToHex(ushort[] rawData, int bitPosition, int bitLength)
        {
            return ModbusMappingConverters.ConvertToUInt32(rawData, bitPosition, bitLength).ToString("X");
        }

        public static ushort[] ConvertFromHex(string value, int bitPosition, int bitLength)
        {
            throw new ArgumentException("ConvertFromHex not implemented");
        }
        public static bool ConvertToBool(ushort[] rawData, int bitPosition, int bitLength)
        {
            return true;
        }

        public static ushort[] ConvertFromBool(bool value, int bitPosition, int bitLength)
        {
            return new ushort[0];
        }

        public static ushort[] ConvertFromString(string value, int bitPosition, int bitLength)
        {
            // bitLength is rounded up to whole registers, so 40 bits give 3 registers and 6 bytes.
            // Longer text is cut off and shorter text is padded with zero bytes.
            var len = bitLength / 16;
            if (bitLength % 16 > 0)
            {
                len++;
            }

            var rawBytesWithSwap = new byte[len * 2];
            var valueBytes = Encoding.ASCII.GetBytes(value);
            // Neighbours are stored swapped, with zero once the text has ended, and then the whole
            // buffer is reversed. For example, "ABC" in 4 bytes gives B, A, 0, C and then C, 0, A,
            // B.
            for (var i = 0; i + 1 < rawBytesWithSwap.Length; i += 2)
            {
                rawBytesWithSwap[i] = (byte)(i + 1 < valueBytes.Length ? valueBytes[i + 1] : 0);
                rawBytesWithSwap[i + 1] = (byte)(i < valueBytes.Length ? valueBytes[i] : 0);
            }

            rawBytesWithSwap = SwapBytes(rawBytesWithSwap);

            return DataTypeConverter.ConvertByteArrayToUshortArray(rawBytesWithSwap);
        }

        private static byte[] ExtractParameterData(ushort[] rawData, int bitPosition, int bitLength)
        {
            // The whole register array becomes bytes, and then BitOperations takes bitLength bits
            // from bitPosition.
            var rawBytes = DataTypeConverter.ConvertUshortArrayToByteArray(rawData);

            // extract parameter number of bytes
            return BitOperations.ExtractByteData(rawBytes, bitPosition, bitLength);
        }

        /// <summary>
        /// Reverses the whole array into a new one rather than swapping neighbours, so [1,2,3,4]
        /// gives [4,3,2,1]. buf is left unchanged.
        /// </summary>
        public static byte[] SwapBytes(byte[] buf)
        {
            var swab = new byte[buf.Length];
            var count = 0;
            var count2 = buf.Length - 1;
            while (count < buf.Length)
            {
                swab[count2] = buf[count];
                count++;
                count2--;
            }
            return swab;
        }

        public static string ConvertToString(ushort[] rawData, int bitPosition, int bitLength)
        {
            var tempBytes = ExtractParameterData(rawData, bitPosition, bitLength);
            var swapBytes = new byte[tempBytes.Length];
            // These are the writer's steps: for an even byte count, the pair swap and the reversal
            // commute, and doing both twice restores the original order. With an odd count, the
            // last byte is not copied and stays zero.
            for (var i = 0; i + 1 < tempBytes.Length; i += 2)
            {
                swapBytes[i + 1] = tempBytes[i];
                swapBytes[i] = tempBytes[i + 1];
            }
            swapBytes = SwapBytes(swapBytes);
            var text = Encoding.ASCII.GetString(swapBytes);
            // Cutting at the first NUL removes the zero padding that the writer adds.
            var firstNullPosition = text.IndexOf('\0');
            if (firstNullPosition > -1)
            {
                text = text.Substring(0, firstNullPosition);
            }
            return text;
        }

        public static string ConvertToPin(ushort[] rawData, int bitPosition, int bitLength)
        {
            var tempBytes = ExtractParameterData(rawData, bitPosition, bitLength);
            var swapBytes = new byte[tempBytes.Length];
            for (var i = 0; i + 1 < tempBytes.Length; i += 2)
            {
                swapBytes[i + 1] = tempBytes[i];
                swapBytes[i] = tempBytes[i + 1];
            }
            swapBytes = SwapBytes(swapBytes);
            return Decode(swapBytes);
        }

        public static ushort[] ConvertFromPin(string value, int bitPosition, int bitLength)
        {
            var len = bitLength / 16;
            if (bitLength % 16 > 0)
            {
                len++;
            }

            var rawBytesWithSwap = new byte[len * 2];
            // Encode accepts exactly four characters and stores each as its value minus '0', so
            // "1234" gives 1, 2, 3, 4 and 'A' gives 17.
            var valueBytes = Encode(value);
            for (var i = 0; i + 1 < rawBytesWithSwap.Length; i += 2)
            {
                rawBytesWithSwap[i] = (byte)(i + 1 < valueBytes.Length ? valueBytes[i + 1] : 0);
                rawBytesWithSwap[i + 1] = (byte)(i < valueBytes.Length ? valueBytes[i] : 0);
            }

            rawBytesWithSwap = SwapBytes(rawBytesWithSwap);

            return DataTypeConverter.ConvertByteArrayToUshortArray(rawBytesWithSwap);
        }

        private static string Decode(byte[] pin)
        {
            // Fewer than four bytes show as "****". Otherwise every byte becomes '0' plus its
            // value, so 7 gives '7' and 10 gives ':'.
            if (pin == null || pin.Length < 4)
            {
                return "****";
            }

            return new string(pin.Select(b => (char)('0' + b)).ToArray());
        }

        private static byte[] Encode(string pin)
        {
            if (pin.Length != 4)
            {
                throw new ArgumentException("pin");
            }

            return pin.ToCharArray().Select(c => (byte)(c - '0')).ToArray();
        }

        public static float ToSingleZero(ushort[] rawData, int bitPosition, int bitLength)
        {
            return 0.0f;
        }
    }
}
