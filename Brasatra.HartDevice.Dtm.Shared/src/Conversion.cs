namespace Brasatra.HartDevice.Dtm.Shared
{
    using System;

    /// <summary>
    /// Convesion helpers
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Size of a float in bytes.
        /// </summary>
        public const int SizeFloat = 4;

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        public static void SetFloat(float value, byte[] buffer, int index)
        {
            // Writes the float most significant byte first: BitConverter gives little-endian bytes
            // on the usual platforms, so bytes 3..0 are copied in reverse. Needs four bytes from
            // index.
            byte[] valueAsBuffer = BitConverter.GetBytes(value);
            buffer[index++] = valueAsBuffer[3];
            buffer[index++] = valueAsBuffer[2];
            buffer[index++] = valueAsBuffer[1];
            buffer[index] = valueAsBuffer[0];
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <returns>The float value</returns>
        public static float GetFloat(this byte[] buffer, int index)
        {
            // Reads four big-endian bytes from index and reverses them into the order
            // BitConverter.ToSingle expects on a little-endian host.
            byte[] valueAsBuffer = new byte[4];
            valueAsBuffer[3] = buffer[index++];
            valueAsBuffer[2] = buffer[index++];
            valueAsBuffer[1] = buffer[index++];
            valueAsBuffer[0] = buffer[index++];
            return BitConverter.ToSingle(valueAsBuffer, 0);
        }

        /// <summary>
        /// Gets the 24 bit unit.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <returns>The float value</returns>
        public static UInt32 Get24BitUInt(byte[] buffer, int index)
        {
            // The three source bytes go into positions 1..3, leaving byte 0 as zero, so the result
            // is at most 0xFFFFFF. For example, 01 02 03 gives 0x010203 = 66051.
            byte[] valueAsBuffer = new byte[4];
            Array.Copy(buffer, index, valueAsBuffer, 1, 3);
            // Reversing only on little-endian hosts keeps the big-endian reading correct on either
            // byte order.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(valueAsBuffer);
            }

            return BitConverter.ToUInt32(valueAsBuffer, 0);
        }

        /// <summary>
        /// Gets the UInt32Value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <returns>The float value</returns>
        public static UInt32 GetUInt32Value(byte[] buffer, int index)
        {
            byte[] valueAsBuffer = new byte[4];
            Array.Copy(buffer, index, valueAsBuffer, 0, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(valueAsBuffer);
            }

            return BitConverter.ToUInt32(valueAsBuffer, 0);
        }

        /// <summary>
        /// Gets the u int48 value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <returns>The UInt48 value</returns>
        public static UInt64 GetUInt48Value(byte[] buffer, int index)
        {
            // Six bytes are copied into positions 2..7 with the top two bytes left at zero, so the
            // value fits in 48 bits.
            byte[] valueAsBuffer = new byte[8];
            Array.Copy(buffer, index, valueAsBuffer, 2, 6);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(valueAsBuffer);
            }

            return BitConverter.ToUInt64(valueAsBuffer, 0);
        }

        /// <summary>
        /// Gets the uint16 value.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <returns>The UInt16 value</returns>
        public static UInt16 GetUInt16Value(byte[] buffer, int index)
        {
            // The byte order is swapped with no IsLittleEndian check, so this assumes a
            // little-endian host, unlike the 24-, 32- and 48-bit readers.
            byte[] valueAsBuffer = new byte[2];
            valueAsBuffer[1] = buffer[index++];
            valueAsBuffer[0] = buffer[index];
            return BitConverter.ToUInt16(valueAsBuffer, 0);
        }

        /// <summary>
        /// Gets the uint32 value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        public static void SetUInt32Value(UInt32 value, byte[] buffer, int index)
        {
            byte[] valueAsBuffer = BitConverter.GetBytes(value);
            buffer[index++] = valueAsBuffer[3];
            buffer[index++] = valueAsBuffer[2];
            buffer[index++] = valueAsBuffer[1];
            buffer[index] = valueAsBuffer[0];
        }

        /// <summary>
        /// Convert byetes to big endian
        /// </summary>
        /// <param name="dword">word adn byte array</param>
        /// <returns>word adn byte array</returns>
        private static byte[] BigEndian(byte[] dword)
        {
            // If the input is shorter than four bytes, the result is four zero bytes and no
            // exception is thrown.
            byte[] l_dword = new byte[4];
            if (dword.Length < 4)
            {
                return l_dword;
            }
            
            // Swaps the bytes within each 16-bit half, so b0 b1 b2 b3 becomes b1 b0 b3 b2. Doing
            // the same swap twice gives the original back, so both conversion directions use it.
            l_dword[0] = dword[1];
            l_dword[1] = dword[0];
            l_dword[2] = dword[3];
            l_dword[3] = dword[2];
            return l_dword;
        }
        public static byte[] IEE754_2_MSP430(float value)
        {
            // SwapBytes reverses the little-endian output of BitConverter, so output[0] holds the
            // sign and high exponent bits and output[1] holds the lowest exponent bit and the top
            // mantissa bits.
            byte[] msp = SwapBytes(BitConverter.GetBytes(value));

            byte[] output = new byte[4];
            msp.CopyTo(output, 0);

            // Both top bits are captured before output[0] is shifted, because the shift discards
            // the original sign bit.
            bool one = (output[1] & 0x80) == 0x80;
            bool zero = (output[0] & 0x80) == 0x80;

            // After this step and the two bit moves below, byte 0 holds the eight exponent bits
            // and the sign sits in bit 7 of byte 1.
            output[0] <<= 1; //Przesuń w lewo

            if (one)
            {
                output[0] |= 0x01;
            }
            else
            {
                output[0] &= 0xFE;
            }
            if (zero)
            {
                output[1] |= 0x80;
            }
            else
            {
                output[1] &= 0x7F;
            }
            // A nonzero exponent byte is incremented, and MSP430_2_IEE754 reverses this by
            // decrementing. A zero byte stays zero, so 0.0f maps to four zero bytes.
            if (output[0] != 0x00) output[0]++;

            // The final 16-bit half swap sets the byte order the device expects. Four bytes are
            // written.
            return BigEndian(output);
        }

        public static void IEE754_2_MSP430(float value, byte[] buffer, int index)
        {
            // The buffer must have room for four bytes from index.
            IEE754_2_MSP430(value).CopyTo(buffer, index);
        }

        /// <summary>
        /// This is the exact inverse of IEE754_2_MSP430: undo the half swap, undo the exponent
        /// increment, then move the sign back to bit 7 of byte 0 and the lowest exponent bit back
        /// to bit 7 of byte 1.
        /// </summary>
        public static float MSP430_2_IEE754(byte[] msp430, int index)
        {
            byte[] buffer = new byte[4];
            Array.Copy(msp430, index, buffer, 0, 4);
            buffer = BigEndian(buffer);

            if (buffer[0] != 0x00) buffer[0]--;

            // Both bits are read before the right shift, because the shift drops bit 0 of byte 0.
            bool one = (buffer[1] & 0x80) == 0x80;
            bool zero = (buffer[0] & 0x01) == 0x01;

            buffer[0] >>= 1; //Przesuń w prawo


            if (zero)
            {
                buffer[1] |= 0x80;
            }
            else
            {
                buffer[1] &= 0x7F;
            }
            if (one)
            {
                buffer[0] |= 0x80;
            }
            else
            {
                buffer[0] &= 0x7F;
            }
            // Reversing gives little-endian order for BitConverter.ToSingle.
            buffer = SwapBytes(buffer);
            return BitConverter.ToSingle(buffer, 0);
        }
        
        public static byte[] SwapBytes(byte[] buf)
        {
            // Returns a new array in reverse order and leaves the input unchanged. An empty array
            // gives an empty array.
            byte[] buffOut = new byte[buf.Length];
            int i = 0;
            int j = buf.Length - 1;

            while (i < buf.Length)
            {
                buffOut[j] = buf[i];
                i++;
                j--;
            }
            return buffOut;
        }
    }
}
