using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using JetBrains.Annotations;

namespace SydaRio.DtmManager.Communication.Modbus.Utils
{
    public class BitOperations
    {
        /// <summary>
        /// Bit positions count from the least significant bit of byte 0 upward, so bit 9 is bit 1
        /// of byte 1. Bits of the destination outside the target window are preserved.
        /// </summary>
        public static void InsertByteData([NotNull] byte[] source, [NotNull] byte[] destination, int sourceStartBit, int destinationStartBit, int bitLength)
        {
            if (destination == null)
                throw new ArgumentNullException("destination");
            if (source == null)
                throw new ArgumentNullException("source");
            // The exception names "destination" rather than the offending destinationStartBit
            // argument.
            if (destinationStartBit < 0)
                throw new ArgumentOutOfRangeException("destination");
            if (sourceStartBit < 0)
                throw new ArgumentOutOfRangeException("sourceStartBit");

            if (bitLength < 0)
                throw new ArgumentException("bitLength < 0");
            // Both bound checks run before any bit is written, so a failing call leaves the
            // destination untouched.
            if ((sourceStartBit + bitLength) > (source.Length * 8))
                throw new ArgumentException("The Source-Array is to small for the amount of Bits to read. (sourceStartBit + bitLength > source.Length*8)");
            if ((destinationStartBit + bitLength) > (destination.Length * 8))
                throw new ArgumentException("The Destination-Array is to small for the amount of Bits to write. (destinationStartBit + bitLength > destination.Length*8)");

            InsertByteDataImpl(destination, destinationStartBit, source, sourceStartBit, bitLength);
        }

        /// <summary>
        /// This is just a effective but not fast implementation for extracting bits from a byte array...
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = ".")]
        private static void InsertByteDataImpl([NotNull] byte[] destination, int destinationStartBit, [NotNull] byte[] source, int sourceStartBit, int bitLength)
        {
            // Copies one bit at a time in ascending order. If source and destination are the same
            // array and the windows overlap, bits already written can be read back again.
            for (int i = 0; i < bitLength; i++)
            {
                bool bit = GetBit(source, sourceStartBit + i);
                SetBit(destination, destinationStartBit + i, bit);
            }
        }

        private static void SetBit(byte[] destination, int position, bool bit)
        {
            var bytePos = (position / 8);
            var bitPos = position % 8;
            var mask = (byte)(1 << bitPos);
            if (bit)
                destination[bytePos] |= mask;
            else
            {
                // Inverting the mask clears just this bit and keeps the other seven.
                mask = (byte)~mask;
                destination[bytePos] &= mask;
            }
        }

        private static bool GetBit(byte[] source, int position)
        {
            var bytePos = (position / 8);
            var bitPos = position % 8;
            var mask = (byte)(1 << bitPos);
            // Comparing with the mask (and not with zero) is equivalent here, because the mask has
            // exactly one bit set.
            return (source[bytePos] & mask) == mask;
        }
 
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's intended.")]
        public static byte[] ExtractByteData([NotNull] byte[] commandData, int bitPosition, int bitLength)
        {
            if (commandData == null)
            {
                throw new ArgumentNullException("commandData");
            }

            // With a bitPosition of 0, 1 or 2 and the bitLength in bits: for example, position 12
            // and length 10 cover bits 12 to 21, so startIndex is 1, endIndex is 2, and two bytes
            // are copied. Neither argument is range-checked, so a bitLength of 0 or less, or a
            // window beyond the array, throws an index or overflow exception.
            int startIndex = bitPosition / 8;
            int endIndex = ((bitPosition + bitLength - 1) / 8);
            byte[] doubleWordArray = new byte[endIndex - startIndex + 1];

            // Copy the doble word array from the command data array.
            for (int i = 0; i < doubleWordArray.Length; i++)
            {
                doubleWordArray[i] = commandData[startIndex + i];
            }

            // Right shift to remove the right unrelated bits.
            int rightShiftBits = bitPosition % 8; // The actual start bit in the first byte.
            if (rightShiftBits != 0)
            {
                // Shifts the whole copied window right so the first wanted bit lands in bit 0 of
                // result byte 0. Bits from each following byte carry into the top of the previous
                // one.
                RightShift(ref doubleWordArray, rightShiftBits);
            }

            startIndex = 0;
            // Keeps only as many bytes as the bit length needs. For example, 10 bits need 2 bytes,
            // with (10 - 1) / 8 = 1 as the last index.
            endIndex = (bitLength - 1) / 8;
            byte[] result = new byte[endIndex - startIndex + 1];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = doubleWordArray[i];
            }

            // Clear the exceeding bits.
            if ((bitLength % 8) > 0)
            {
                // The number of bits to keep in the last byte.
                var maskLength = (bitLength % 8);
                // Create the mask with corresponding bits.
                var maskNumber = (byte)~((byte)0xFF << maskLength);
                // Do bit mask.
                result[result.Length - 1] = (byte)(result[result.Length - 1] & maskNumber);
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended.")]
        private static void RightShift([NotNull] ref byte[] buffer, int bits)
        {
            // A shift of 8 moves a whole byte; the carry then becomes data << 0, the full byte,
            // moved into the next position.
            if (bits < 0 || bits > 8)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Invalid bits value, it should be within 0~8."), "bits");
            }

            // Carry starts at 0, so zeros fill the top of the last byte. The loop runs from the last
            // byte downward, so each byte takes the low bits of the byte after it as its high bits. This
            // is a shift toward bit 0 of byte 0 within a little-endian layout.
            byte savedBit = 0;
            for (int i = buffer.Length - 1; i >= 0; i --)
            {
                byte data = buffer[i];

                buffer[i] = (byte)((byte)(data >> bits) | savedBit);
                // Computed in int, so bits pushed above bit 7 are dropped by the byte cast, and
                // only the bits shifted out of this byte are carried.
                savedBit = (byte)(data << (8 - bits));
            }
        }

        /// <summary>
        /// This method swap the byte sequence of the byte array.
        /// For usage, for instance, when communicates with the hardwares whose byte order is LittleEndian, we need to define MSB-LSB data structures.
        /// </summary>
        /// <param name="byteArray">The byte array need to be swapped.</param>
        /// <returns>The byte array after swapped.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        public static byte[] Swap([NotNull] byte[] byteArray)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException("byteArray");
            }

            int length = byteArray.Length;
            // For length 0 or 1 the same array instance is returned rather than a copy, so callers
            // must not count on getting an independent array.
            if (length <= 1)
            {
                return byteArray;
            }

            // For length 2 and above a new array is returned and the input is left unchanged.
            byte[] result = new byte[byteArray.Length];
            for (int i = 0; i < length; i++)
            {
                result[i] = byteArray[length - 1 - i];
            }

            return result;
        }

        /// <summary>
        /// This method converts byte array to int.
        /// Note that the negative and positive are judged by the highest bit of the byte array.
        /// </summary>
        /// <param name="parameterData">The byte array need to be converted.</param>
        /// <returns>The converted int.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended.")]
        [SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "tempData", Justification = "Not much notable difference in Performance. " + "We have multidim byte arrays in many other places.")]
        public static int ConvertToInt([NotNull] byte[] parameterData)
        {
            if (parameterData == null)
            {
                throw new ArgumentNullException("parameterData");
            }

            // The data is read as little-endian. For one byte the sign is taken from bit 7, and
            // 0xFF is filled in as the high byte, so 0x80 becomes -128.
            if (parameterData.Length == 1) // length is odd byte
            {
                byte highByte = (parameterData[0] & 0x80) == 0x80 ? (byte)0xFF : (byte)0x00;
                byte[] tempData = { parameterData[0], highByte };

                return BitConverter.ToInt16(tempData, 0);
            }

            if (parameterData.Length == 2) // length is word
            {
                // BitConverter uses the machine's byte order, which is little-endian on the usual
                // .NET Framework platforms. Two bytes give a value from -32768 to 32767.
                return BitConverter.ToInt16(parameterData, 0);
            }

            if (parameterData.Length == 3) // length is odd-word
            {
                // The sign is taken from parameterData[2], the top byte. For example,
                // {0x00, 0x00, 0x80} gives 0xFF800000, which is negative.
                byte highByte = (parameterData[2] & 0x80) == 0x80 ? (byte)0xFF : (byte)0x00;
                byte[] tempData = { parameterData[0], parameterData[1], parameterData[2], highByte };

                return BitConverter.ToInt32(tempData, 0);
            } 

            if (parameterData.Length == 4) // length is dword
            {
                return BitConverter.ToInt32(parameterData, 0);
            }

            // An empty array or one longer than 4 bytes is rejected.
            throw new ArgumentException(
                String.Format(CultureInfo.InvariantCulture, "Invalid length of parameterData array."), "parameterData");
        }

        /// <summary>
        /// This method converts byte array to unsigned int.
        /// Negative and positive judgement is illegal.
        /// </summary>
        /// <param name="parameterData">The byte array need to be converted.</param>
        /// <returns>The converted unsigned int.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We do the check and throw nec exceptions")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended.")]
        public static uint ConvertToUInt([NotNull] byte[] parameterData)
        {
            if (parameterData == null)
            {
                throw new ArgumentNullException("parameterData");
            }

            // There is no sign extension, so 0x80 becomes 128.
            if (parameterData.Length == 1) // length is odd byte
            {
                return (uint)parameterData[0];
            }

            if (parameterData.Length == 2) // length is word
            {
                return BitConverter.ToUInt16(parameterData, 0);
            }

            if (parameterData.Length == 3) // length is odd-word
            {
                // The top byte is padded with zero, so three bytes always give a value from 0 to
                // 16777215.
                byte[] tempData = new byte[] { parameterData[0], parameterData[1], parameterData[2], 0x00 };
                return BitConverter.ToUInt32(tempData, 0);
            }

            if (parameterData.Length == 4) // length is dword
            {
                return BitConverter.ToUInt32(parameterData, 0);
            }

            throw new ArgumentException(
                String.Format(CultureInfo.InvariantCulture, "Invalid length of parameterData array."), "parameterData");
        }
    }
}
