using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace SydaRio.DtmManager.Communication.Modbus.Logging.Utils
{
    /// <summary>
    /// Formats register values for the debug log.
    /// </summary>
    public static class DataFormatConverter
    {
        /// <summary>
        /// Convert the word in value to hex format for displaying as hex is more apapeciated for address
        /// and function code.
        /// </summary>
        /// <param name="property">
        /// The value of property.
        /// </param>        
        /// <returns>
        /// The string format of property's value that is in Hex presentation
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification = "We deliver more info to developer, so that he can take action according to the understanding.")]
        public static string ConvertValueToHexString(object property)
        {            
            string result = string.Empty;
            StringBuilder hexString;
            if (property is ushort[])
            {
                // Each word is written with four hex digits and no separator, so for example
                // {0x1, 0x1234} becomes "0x00011234" and splits back into its words.
                hexString = new StringBuilder(((ushort[])property).Length * 4);
                hexString.Insert(0, "0x");
                foreach (ushort p in property as ushort[])
                {
                    hexString.AppendFormat("{0:x4}", p);
                }

                result = hexString.ToString();                
            }
            else if (property is ushort)
            {
                hexString = new StringBuilder(8);
                hexString.Insert(0, "0x");
                hexString.AppendFormat("{0:x2}", property);
                result = hexString.ToString();
            }
            
            // Any other type, including null, gives an empty string.
            return result;
        }

        /// <summary>
        /// Convert the bit array in value to a binary string.
        /// </summary>
        /// <param name="property">
        /// The value of property.
        /// </param>        
        /// <returns>
        /// The string format of property's value that is in binary presentation
        /// </returns>        
        public static string ConvertValueToBitArrayString(object property)
        {            
            string result = string.Empty;
            if (!(property is BitArray))
            {
                return result;                
            }
           
            // Bits are written in index order, so bit 0 comes first on the left.
            foreach (bool bit in property as BitArray)
            {
                // A property might not need as many bits as the whole field data items. Because we use dynamic appending, we only take the need
                // of the property.
                result += bit ? "1" : "0";
            }

            return result;
        }        
    }
}
