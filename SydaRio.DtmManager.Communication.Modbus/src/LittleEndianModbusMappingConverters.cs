using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using SydaRio.DtmManager.Communication.Modbus.Utils;

namespace SydaRio.DtmManager.Communication.Modbus
{
    /// <summary>
    /// Converts between typed values and Modbus register words, treating the bytes of each value as
    /// little endian as BitConverter produces them on little-endian hosts. Bit positions count from
    /// the start of the raw data, 16 bits per word.
    /// </summary>
    public static class LittleEndianModbusMappingConverters
    {
        /// <summary>Converts the raw data to a byte value,</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the element in the byte array.</param>
        /// <param name="bitLength">The bit length of the element.</param>
        ///<returns>Byte value.</returns>
        public static byte ConvertToByte(ushort[] rawData, int bitPosition, int bitLength)
        {
            // maxBitLength 8 means a bitLength above 8 is rejected.
            ValidatesArguments(rawData, bitPosition, bitLength, 8);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            // Assumes the extracted buffer has at least one byte even when bitLength is 0.
            return bufferOfElement[0];
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">The value.</param>
        /// <param name="bitPosition">The bit position of the element in the byte array.</param>
        /// <param name="bitLength">The bit length of the element.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromByte(byte value, int bitPosition, int bitLength)
        {             
            byte[] newValue = new byte[] { value };
            return ConvertFromValue(newValue, bitPosition, bitLength);
        }

        /// <summary>Converts the raw data to method argument value format.</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static bool ConvertToBool(ushort[] rawData, int bitPosition, int bitLength)
        {
            // The value is true when any extracted bit is set. Only the first byte is tested,
            // which is enough because bitLength is at most 1.
            ValidatesArguments(rawData, bitPosition, bitLength, 1);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);

            // if the buffer is byte array with only one element, we only need read the first element.            
            if (bufferOfElement[0] == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">The value.</param>
        /// <param name="bitPosition">The bit position of the element in the byte array.</param>
        /// <param name="bitLength">The bit length of the element.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromBool(bool value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = new byte[1];
            if (value)
            {
                valueInByteFormat[0] = 1;
            }
            else
            {
                valueInByteFormat[0] = 0;
            }

            // Bytes needed to reach the end of the field. For example, bitPosition 9 and bitLength
            // 1 give 10 bits, which is 2 bytes.
            int bufferSize = (bitPosition + bitLength) / 8;
            if ((bitPosition + bitLength) % 8 > 0)
            {
                bufferSize++;
            }

            // Two bytes as a unit for Modbus
            if (bufferSize % 2 > 0)
            {
                // Rounds up to an even byte count so the buffer maps onto whole 16-bit registers.
                // For example, 3 bytes become 4, which is 2 words.
                bufferSize++;
            }

            var buffer = new Byte[bufferSize];
            BitOperations.InsertByteData(valueInByteFormat, buffer, 0, bitPosition, bitLength);
            return DataTypeConverter.ConvertByteArrayToUshortArray(buffer);
        }

        /// <summary>Converts the raw data to short(16-bit signed integer).</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static short ConvertToInt16(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 16);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToInt16(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromInt16(short value, int bitPosition, int bitLength)
        {            
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The passed bitLength is ignored; all 16 bits of the value are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, 16);
        }

        /// <summary>Converts the raw data to ushort.(16-bit unsigned integer).</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static ushort ConvertToUInt16(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 16);

            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToUInt16(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromUInt16(ushort value, int bitPosition, int bitLength)
        {            
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The passed bitLength is ignored; all 16 bits of the value are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, 16);
        }

        /// <summary>Converts the raw data to int. (32-bit signed integer).</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param> 
        /// <returns>Value of the parameter.</returns>
        public static int ConvertToInt32(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);            
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToInt32(bufferOfElement, 0);                      
        }

         /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromInt32(int value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The caller's bitLength is used here, so fewer than 32 bits can be written and the
            // upper bits are dropped.
            return ConvertFromValue(valueInByteFormat, bitPosition, bitLength);
        }

        /// <summary>Converts the raw data to uint.(32-bit unsigned integer).</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static uint ConvertToUInt32(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);            
            return BitConverter.ToUInt32(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromUInt32(uint value, int bitPosition, int bitLength)
        {        
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The passed bitLength is ignored; all 32 bits of the value are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, 32);
        }

        /// <summary>Converts the raw data to long.(64-bit signed integer)</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static long ConvertToInt64(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToInt64(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromInt64(long value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The caller's bitLength decides how many of the 8 value bytes are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, bitLength);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromUInt64(ulong value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            return ConvertFromValue(valueInByteFormat, bitPosition, bitLength);
        }

        /// <summary>Converts the raw data to ulong (64-bit unsigned integer).</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static ulong ConvertToUInt64(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToUInt64(bufferOfElement, 0);
        }

         /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromInt64(ulong value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The passed bitLength is ignored; all 64 bits are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, 64);
        }

        /// <summary>Converts the raw data to float.(32-bit floating point)</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static float ConvertToSingle(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 32);            
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToSingle(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.(32-bit floating point)</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromSingle(float value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The caller's bitLength decides how many of the 4 float bytes are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, bitLength);
        }

        /// <summary>Converts the raw data to double.(64-bit floating point)</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        public static double ConvertToDouble(ushort[] rawData, int bitPosition, int bitLength)
        {
            ValidatesArguments(rawData, bitPosition, bitLength, 64);
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);
            return BitConverter.ToDouble(bufferOfElement, 0);
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromDouble(double value, int bitPosition, int bitLength)
        {
            byte[] valueInByteFormat = BitConverter.GetBytes(value);
            // The passed bitLength is ignored; all 64 bits are written.
            return ConvertFromValue(valueInByteFormat, bitPosition, 64);
        }
    
        /// <summary>Converts the raw data to an ASCII encoded string.</summary>
        /// <param name="rawData">The byte array holds the data from field device.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>Value of the parameter.</returns>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1062:Validate arguments of public methods", 
            MessageId = "Inputs' Null check or invalid range check will be done in internal methods.",
            Justification = "On the design time of Modbus mapping, null check and range check for input array args will be followed."),
        SuppressMessage(
            "Microsoft.Naming", 
            "CA1719:ParameterNamesShouldNotMatchMemberNames", 
            MessageId="2#", 
            Justification="Number in a parameter name is accetable."),
        SuppressMessage(
            "Microsoft.Globalization", 
            "CA1307:SpecifyStringComparison", 
            Justification="This method overload target as IList<T>.IndexOf will not be used.")]
        public static string ConvertToString(ushort[] rawData, int bitPosition, int bitLength)
        {
            // Unicode is sent in big endian as per MODBUS spec, we use ASCII according to library implementation.
            byte[] bufferOfElement = ExtractParameterData(rawData, bitPosition, bitLength);

            // Bytes are copied in pairs; an odd trailing byte is copied on its own.
            byte[] asciiBytes = new byte[bufferOfElement.Length];
            for (int i = 0; i < bufferOfElement.Length; i = i + 2)
            {
                asciiBytes[i] = bufferOfElement[i];
                if (i + 1 < bufferOfElement.Length)
                {
                    asciiBytes[i + 1] = bufferOfElement[i + 1];
                }
            }

            string result = Encoding.ASCII.GetString(asciiBytes);
            // The text is cut at the first NUL, so padding from ConvertFromString is removed when
            // read back.
            var index = result.IndexOf('\0');
            if (index > -1)  //If it contains "\0"
            {
                result = result.Substring(0, index);  //Cut it off
            }

            return result;
        }

        /// <summary>Converts the value to raw data format.</summary>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <returns>The raw data array.</returns>
        public static ushort[] ConvertFromString(string value, int bitPosition, int bitLength)
        {
            // The field is rounded up to whole 16-bit words. For example, bitLength 40 gives 3
            // words, which is 6 bytes.
            int bufLength = bitLength / 16;
            int bufRest = bitLength % 16;
            if (bufRest > 0)
            {
                bufLength++;
            }
            // Unused bytes stay 0, which acts as the terminator read by ConvertToString.
            // Characters beyond the field length are dropped.
            byte[] newValue = new byte[bufLength * 2];  // To 16-bit multiple         
            // value must not be null. Characters outside ASCII are encoded as '?'.
            byte[] bufferInBytesFormat = Encoding.ASCII.GetBytes(value);
            for (int i = 0; i + 1 < newValue.Length; i = i + 2)
            {
                newValue[i + 1] = (i + 1) < bufferInBytesFormat.Length ? bufferInBytesFormat[i + 1] : (byte)0;
                newValue[i] = i < bufferInBytesFormat.Length ? bufferInBytesFormat[i] : (byte)0;
            }

            // The result always starts at word 0; bitPosition is not used when encoding strings.
            return DataTypeConverter.ConvertByteArrayToUshortArray(newValue);
        }

        /// <summary>Validates the arguments of the converter methods</summary>
        /// <param name="rawData">The data that the converter method works on as input to extract the value of specific width for a parameter.</param>
        /// <param name="bitPosition">The bit position of the parameter value in the raw data.</param>
        /// <param name="bitLength">The bit length of the parameter.</param>
        /// <param name="maxBitLength">The maximal length of the parameter data.</param>
        private static void ValidatesArguments(ushort[] rawData, int bitPosition, int bitLength, int maxBitLength)
        {
            if (rawData == null)
            {
                throw new ArgumentNullException("rawData");
            }

            if (rawData.Length == 0)
            {
                throw new ArgumentException(string.Format(
                   CultureInfo.InvariantCulture, 
                   "Length of rawData is 0"), "rawData");
            }

            // For example, 2 words allow bit positions 0 to 31.
            int rawDataMaxBitPos = rawData.Length * 16 - 1;
            if (bitPosition < 0 || bitPosition > rawDataMaxBitPos)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture, 
                    "Invalid bitPostion, it should be within 0 ~ {0}.", rawDataMaxBitPos), "bitPosition");
            }

            // bitLength is only checked against the maximum; zero or negative values pass this
            // check.
            if (bitLength > maxBitLength)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture, 
                    "Invalid bitLength, it should be less or equal to {0}.", maxBitLength), "bitLength");
            }

            // The field must end within the data. For example, with 2 words, position 24 and
            // length 16 gives 40 bits, which is more than 32, so it throws.
            if (bitPosition + bitLength > rawData.Length * 16)
            {
                throw new ArgumentException("Invalid combination of parameters, " +
                    "the bits that parameters occupies are out of the range of rawData.");
            }
        }

        private static byte[] ExtractParameterData(ushort[] rawData, int bitPosition, int bitLength)
        {            
            byte[] rawDataInByteFormat = DataTypeConverter.ConvertUshortArrayToByteArray(rawData);            
            return BitOperations.ExtractByteData(rawDataInByteFormat, bitPosition, bitLength);
        }

        private static ushort[] ConvertFromValue(byte[] valueInByteFormat, int bitPosition, int valueLength)
        {
            int bufferSize = GetBufferSize(bitPosition, valueLength);

            var buffer = new Byte[bufferSize];
            BitOperations.InsertByteData(valueInByteFormat, buffer, 0, bitPosition, valueLength);
            return DataTypeConverter.ConvertByteArrayToUshortArray(buffer);
        }

        /// <summary>
        /// Rounds the field end up to whole words and returns the size in bytes. For example,
        /// position 4 and length 16 gives 20 bits, which is 2 words, so 4 bytes.
        /// </summary>
        private static int GetBufferSize(int bitPosition, int lengthParameterValue)
        {
            int bufferSize = (bitPosition + lengthParameterValue) / 16;
            int bitNumberInIeGrou = (bitPosition + lengthParameterValue) % 16;
            if (bitNumberInIeGrou != 0)
            {
                bufferSize++;
            }

            return bufferSize * 2;
        }
    }
}
