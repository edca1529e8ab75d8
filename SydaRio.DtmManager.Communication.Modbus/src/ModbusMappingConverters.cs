using System;
using System.Globalization;
using System.Text;

using SydaRio.DtmManager.Communication.Modbus.Utils;

namespace SydaRio.DtmManager.Communication.Modbus
{
    /// <summary>
    /// <para>Defines the <see cref="T:SydaRio.DtmManager.Communication.Modbus.ModbusMappingConverters">ModbusMappingConverters</see>
    /// class providing functions to convert data of parameters associated to modbus memory.</para>
    /// </summary>
    public static class ModbusMappingConverters
    {
        /// <summary>Function to convert byte data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Byte">byte</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Byte">byte</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Byte">byte</see>.</returns>
        public static Byte ConvertToByte(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            // The byte value is read from the first extracted byte only, so a bit length above 8
            // is rejected before extraction.
            ValidatesArguments(rawData, bitPosition, bitLength, 8);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            return parameterValue[0];
        }

        /// <summary>Function to convert byte data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Byte">Byte</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromByte(Byte value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = new byte[] { value };

            return ConvertFromValue(valueInByte, bitPosition, bitLength);
        }

        /// <summary>Function to convert boolean data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Boolean">boolean</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Boolean">boolean</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Boolean">boolean</see>.</returns>
        public static Boolean ConvertToBool(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 1);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);
            if (parameterValue[0] == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>Function to convert boolean data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Boolean">boolean</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromBool(Boolean value, Int32 bitPosition, Int32 bitLength)
        {
            var valueInByte = new byte[1];
            if (value)
            {
                valueInByte[0] = 0x01;
            }
            else
            {
                valueInByte[0] = 0x00;
            }

            // The byte count covers every bit from bit 0 up to the end of the value, rounded up
            // to whole bytes.
            int bufferLength = (bitPosition + bitLength) / 8;
            if ((bitPosition + bitLength) % 8 > 0)
            {
                bufferLength++;
            }

            // An odd byte count is rounded up, because the buffer must split into whole 16-bit
            // registers.
            if (bufferLength % 2 > 0)
            {
                // Make sure length of buffer is an even number, as modbus does not recognize odd length buffer
                bufferLength++;
            }

            var rawValue = new byte[bufferLength];

            BitOperations.InsertByteData(valueInByte, rawValue, 0, bitPosition, bitLength);

            return DataTypeConverter.ConvertByteArrayToUshortArray(rawValue);
        }



        /// <summary>Function to convert Int16 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Int16">int16</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Int16">int16</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Int16">int16</see>.</returns>
        public static Int16 ConvertToInt16(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 16);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            return BitConverter.ToInt16(parameterValue, 0);
        }

        /// <summary>Function to convert Int16 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Int16">Int16</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromInt16(Int16 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(valueInByte, bitPosition, 16);
        }



        /// <summary>Function to convert UInt16 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.UInt16">UInt16</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.UInt16">UInt16</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.UInt16">UInt16</see>.</returns>
        public static ushort ConvertToUInt16(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 16);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            return BitConverter.ToUInt16(parameterValue, 0);
        }

        /// <summary>Function to convert UInt16 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.UInt16">UInt16</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromUInt16(UInt16 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);

            return ConvertFromValue(valueInByte, bitPosition, 16);
        }




        /// <summary>Function to convert Int32 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Int32">int32</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Int32">int32</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Int32">int32</see>.</returns>
        public static Int32 ConvertToInt32(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            // Registers arrive high word first, so the two 16-bit words are swapped before
            // BitConverter reads them as little endian; bytes 0,1 form the high word and 2,3 the
            // low word.
            return BitConverter.ToInt32(new[] { parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert Int32 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Int32">Int32</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromInt32(Int32 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            // Words are swapped the same way as in ConvertToInt32, so writing and reading back
            // gives the same value; the bit length is passed through unchanged here, unlike
            // ConvertFromUInt32.
            return ConvertFromValue(new[] { valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, bitLength);
        }


        /// <summary>Function to convert UInt32 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.UInt32">UInt32</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.UInt32">UInt32</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.UInt32">UInt32</see>.</returns>
        public static UInt32 ConvertToUInt32(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            return BitConverter.ToUInt32(new[] { parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert UInt32 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.UInt32">UInt32</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromUInt32(UInt32 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(new[] { valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, 32);
        }




        /// <summary>Function to convert Int64 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Int64">int64</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Int64">int64</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Int64">int64</see>.</returns>
        public static Int64 ConvertToInt64(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            // The four words are reversed into little-endian word order, so the word at index 0
            // becomes the most significant; the bytes inside each word keep their order.
            return BitConverter.ToInt64(new[] { parameterValue[6], parameterValue[7], parameterValue[4], parameterValue[5], parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert Int64 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Int64">Int64</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromInt64(Int64 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(new[] { valueInByte[6], valueInByte[7], valueInByte[4], valueInByte[5], valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, bitLength);
        }


        /// <summary>Function to convert UInt64 data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.UInt64">UInt64</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromUInt64(UInt64 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(new[] { valueInByte[6], valueInByte[7], valueInByte[4], valueInByte[5], valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, bitLength);
        }

        /// <summary>Function to convert UInt64 data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.UInt64">UInt64</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.UInt64">UInt64</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.UInt64">UInt64</see>.</returns>
        public static UInt64 ConvertToUInt64(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            return BitConverter.ToUInt64(new[] { parameterValue[6], parameterValue[7], parameterValue[4], parameterValue[5], parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert UInt64 data into a 64 bit wide raw data buffer.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.UInt64">UInt64</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromInt64(UInt64 value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(new[] { valueInByte[6], valueInByte[7], valueInByte[4], valueInByte[5], valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, 64);
        }




        /// <summary>Function to convert Single data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Single">Single</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Single">Single</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Single">Single</see>.</returns>
        public static Single ConvertToSingle(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            // Uses the same word swap as the 32-bit integers, because the float's bit pattern is
            // carried across two registers.
            return BitConverter.ToSingle(new[] { parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert Single data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Single">Single</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromSingle(Single value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            return ConvertFromValue(new[] { valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, bitLength);
        }

        /// <summary>Function to convert Double data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.Double">Double</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.Double">Double</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.Double">Double</see>.</returns>
        public static Double ConvertToDouble(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);

            var parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            // Uses the same four-word reversal as Int64, applied to the raw IEEE bits of the
            // double.
            return BitConverter.ToDouble(new[] { parameterValue[6], parameterValue[7], parameterValue[4], parameterValue[5], parameterValue[2], parameterValue[3], parameterValue[0], parameterValue[1] }, 0);
        }

        /// <summary>Function to convert Double data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.Double">Double</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromDouble(Double value, Int32 bitPosition, Int32 bitLength)
        {
            byte[] valueInByte = BitConverter.GetBytes(value);
            // The length is fixed at 64 bits whatever bitLength is given, so the buffer always
            // covers four registers from bitPosition onward.
            return ConvertFromValue(new[] { valueInByte[6], valueInByte[7], valueInByte[4], valueInByte[5], valueInByte[2], valueInByte[3], valueInByte[0], valueInByte[1] }, bitPosition, 64);
        }



        /// <summary>Function to convert string data.</summary>
        /// <param name="rawData">The array of unsigned short raw data retrieved from modbus memory.</param>
        /// <param name="bitPosition">The offset of parameter of type <see cref="T:System.String">String</see> within the range of rawData.</param>
        /// <param name="bitLength">The bit length of parameter of type <see cref="T:System.String">String</see>.</param>
        /// <returns>Parameter data of type <see cref="T:System.String">string</see>.</returns>
        public static string ConvertToString(UInt16[] rawData, Int32 bitPosition, Int32 bitLength)
        {
            // Unlike the numeric readers, this path does not validate its arguments, so a null
            // rawData or a range outside it is left to the helpers to handle.
            byte[] parameterValue = ExtractParameterData(rawData, bitPosition, bitLength);

            // Every register is 2 bytes and the bytes within a register are swapped.
            // This means that, for instance, the following rawData (0x0102 0304) is actually (0x0201 0403).
            // Therefore, we need to swap the data in byte array format first, byte by byte . 
            var rawDataInByte = new byte[parameterValue.Length];
            // An odd trailing byte is never copied and stays zero, which the trim below then cuts
            // off.
            for (var i = 0; i + 1 < parameterValue.Length; i += 2)
            {
                rawDataInByte[i + 1] = parameterValue[i + 0];
                rawDataInByte[i + 0] = parameterValue[i + 1];
            }

            // convert to string
            string result = Encoding.ASCII.GetString(rawDataInByte);

            // trim result with '\0', as too many reserved byte data might be filled with '\0'.
            int strLen = result.IndexOf('\0');

            // Only the text before the first NUL is kept; an empty register block therefore yields
            // an empty string.
            if (strLen > -1)
            {
                result = result.Substring(0, strLen);
            }

            return result;
        }

        /// <summary>Function to convert a string to array of ushort data.</summary>
        /// <param name="value">The parameter value of type <see cref="T:System.String">String</see>.</param>
        /// <param name="bitPosition">The bit position where <paramref name="value">value</paramref> should be sit in raw data buffer.</param>
        /// <param name="bitLength">The bit length of <paramref name="value">value</paramref>.</param>
        /// <returns>Raw data buffer holding the parameter value.</returns>
        public static UInt16[] ConvertFromString(string value, Int32 bitPosition, Int32 bitLength)
        {
            // The register count is rounded up, so for example 24 bits gives 1 register plus 1 for
            // the remaining 8 bits, that is 2 registers or 4 bytes.
            int numberOfUShortData = bitLength / 16;
            var remainingBitLength = bitLength % 16;

            if (remainingBitLength > 0)
            {
                numberOfUShortData++;
            }

            // Data length of each register is 2 bytes, 16 bits. Use byte to make data swap easier.
            var rawData = new byte[numberOfUShortData * 2];
            // Characters outside ASCII are turned into the ASCII encoder's replacement byte, and
            // text longer than the buffer is cut off at the register boundary.
            var valueInByteArray = Encoding.ASCII.GetBytes(value);

            for (var i = 0; i + 1 < rawData.Length; i += 2)
            {
                // This operation is swaping data and filling any unused space with 0. 
                // The ASCII array "0123456789" will be converted to
                // the following:
                //  L L H H
                // 0123 4567 89
                //    -> 
                //  H H L L
                // 1032 5476 98
                rawData[i + 0] = (i + 1) < valueInByteArray.Length ? valueInByteArray[i + 1] : (byte)0;
                // When the text has an odd length, the last character goes into the high byte of
                // its register and the low byte becomes 0.
                rawData[i + 1] = (i + 0) < valueInByteArray.Length ? valueInByteArray[i + 0] : (byte)0;
            }

            // The value is laid out from bit 0 of the buffer, so bitPosition is not used for
            // strings.
            return DataTypeConverter.ConvertByteArrayToUshortArray(rawData);
        }

        /// <summary>
        /// Rejects null or empty raw data, a start bit outside the buffer, a length above the
        /// target type width, and a field that runs past the end of rawData.
        /// </summary>
        private static void ValidatesArguments(UInt16[] rawData, int bitPosition, int bitLength, int maxBitLength)
        {
            if (rawData == null)
            {
                throw new ArgumentNullException("rawData");
            }

            if (rawData.Length == 0)
            {
                throw new ArgumentException(
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "Length of {0} is 0", "rawData"),
                    "rawData");
            }

            // For example, 2 registers give valid start bits 0 through 31.
            int maxUShportIndex = rawData.Length * 16 - 1;
            if (bitPosition < 0 || bitPosition > maxUShportIndex)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid {0}, it should be within 0 ~ {1}.",
                        "bitPostion",
                        maxUShportIndex),
                    "bitPosition");
            }

            // Only an upper limit is checked; zero or negative lengths are allowed through.
            if (bitLength > maxBitLength)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid {0}, it should be less or equal to {1}.",
                        "bitLength",
                        maxBitLength),
                    "bitLength");
            }

            // For example, with 2 registers a 32-bit value at bit 8 needs bits 8 to 39, which goes
            // beyond the 32 available, so it is rejected.
            if (bitPosition + bitLength > rawData.Length * 16)
            {
                throw new ArgumentException("Invalid combination of parameters, the bits that parameters occupies are out of the range of rawData.");
            }
        }

        private static byte[] ExtractParameterData(UInt16[] rawData, int bitPosition, int bitLength)
        {
            byte[] rawDataInBytes = DataTypeConverter.ConvertUshortArrayToByteArray(rawData);
            return BitOperations.ExtractByteData(rawDataInBytes, bitPosition, bitLength);
        }

        private static UInt16[] ConvertFromValue(byte[] valueInByteFormat, int bitPosition, int valueLength)
        {
            // The buffer runs from bit 0 of the first register up to the end of the value, so
            // leading bits before bitPosition are included as zeros.
            var bufferSize = GetBufferSize(bitPosition, valueLength);
            var rawData = new byte[bufferSize];

            BitOperations.InsertByteData(valueInByteFormat, rawData, 0, bitPosition, valueLength);

            return DataTypeConverter.ConvertByteArrayToUshortArray(rawData);
        }

        private static int GetBufferSize(int bitPosition, int lengthParameterValue)
        {
            // For example, bitPosition 8 plus 16 bits gives 24 bits, which is 1 full register plus
            // 8 bits, so 2 registers or 4 bytes.
            int numberOfAddAtoms = (bitPosition + lengthParameterValue) / 16;

            int remainingBits = (bitPosition + lengthParameterValue) % 16;

            if (remainingBits != 0)
            {
                // if bit length exceeds 16 bit boundry, another 16-bit hodling 
                // register should be extended to store the prameter value.
                numberOfAddAtoms++;
            }

            return numberOfAddAtoms * 2;
        }
    }
}
