/*
 * Packs and unpacks 16-bit values as byte pairs, low byte first and high byte second. The two
 * methods are inverses: an even-length byte array turned into ushorts and back gives the same
 * bytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace SydaRio.DtmManager.Communication.Modbus.Utils
{
    public static class DataTypeConverter
    {
        /// <summary>
        /// The byte array containing the values of the registers. 
        /// Two consecutive bytes represent a unsigned short. The first byte is the low byte, the second one is the high byte.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended")]
        public static ushort[] ConvertByteArrayToUshortArray(byte[] values)
        {
            #region valiadte

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // An odd length would leave a last byte with no partner, so it is rejected; an empty
            // array passes and yields an empty result.
            if ((values.Length % 2) != 0)
            {
                throw new ArgumentException(
                  String.Format(CultureInfo.InvariantCulture, "Invalid length of values, it's length should be multiple of 2."), "values");
            }

            #endregion

            // For a one-dimensional array, GetLength(0) equals Length, so result is the number of
            // byte pairs.
            int byteCount = values.GetLength(0);
            int result = (byteCount / ByteCountOfUshort);

            ushort[] ushortArray = new ushort[result];

            for (int i = 0; i < result; i++)
            {
                // The even-index byte becomes the low 8 bits and the next byte is shifted into the
                // high 8 bits; for example {0x34, 0x12} gives 0x1234.
                ushort value = values[(ByteCountOfUshort * i)];
                value |= (ushort)(values[(ByteCountOfUshort * i) + 1] << 8);

                ushortArray[i] = value;
            }

            return ushortArray;
        }


        /// <summary>
        /// This method converts ushort array to byte array.
        /// </summary>
        /// <param name="values">The ushort array need to be converted.</param>
        /// <returns>The converted byte array.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        public static byte[] ConvertUshortArrayToByteArray(ushort[] values)
        {
            #region validate

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            #endregion

            int valueLength = values.Length;
            // Every ushort takes exactly two bytes, so three values need six bytes.
            int length = (ByteCountOfUshort * valueLength);

            byte[] byteArray = new byte[length];

            for (int i = 0; i < values.Length; i++)
            {
                // The value 0x1234 is written as 0x34 at the even index and 0x12 at the next one,
                // matching the order read back above.
                byteArray[ByteCountOfUshort * i] = (byte)(values[i] & 0xFF);
                byteArray[(ByteCountOfUshort * i) + 1] = (byte)((values[i] & 0xFF00) >> 8);
            }

            return byteArray;
        }

        /// <summary>
        /// Serves as both the stride between pairs and the bytes per ushort in both methods.
        /// </summary>
        private const int ByteCountOfUshort = 2;
    }
}
