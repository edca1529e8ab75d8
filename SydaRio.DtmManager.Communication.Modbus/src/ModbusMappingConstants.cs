/*
 * Shared sizes and limits used when packing parameters into Modbus coils and registers and when
 * sizing requests.
 */
namespace SydaRio.DtmManager.Communication.Modbus
{
    public static class ModbusMappingConstants
    {
        public const int ByteCountOfOneRegister = 2;
        public const int BitCountOfOneByte = 8;
        public const int BitCountOfOneRegister = 16;
        public const int BitCountOfOneIO = 1;
        /// <summary>
        /// Bits inside one register are numbered from 0, the least significant, through 15.
        /// </summary>
        public const int RegisterLeastSignificantBitPosition = 0;
        public const int RegisterMostSignificantBitPosition = 15;

        /// <summary>
        /// Per-request quantity limits from the Modbus specification for reading and writing
        /// single-bit items and registers.
        /// </summary>
        public const int ReadIOsMaximumQuantity = 2000;
        public const int ReadRegistersMaximumQuantity = 125;
        public const int WriteIOsMaximumQuantity = 1968;
        public const int WriteRegistersMaximumQuantity = 123;

        public const int BitCountOfBoolType = 1;
        public const int BitCountOfInt16Type = 16;
        public const int BitCountOfInt32Type = 32;
        public const int BitCountOfInt64Type = 64;
        public const int BitCountOfSingleType = 32;
        public const int BitCountOfDoubleType = 64;
    }
}
