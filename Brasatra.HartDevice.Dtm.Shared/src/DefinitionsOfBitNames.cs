/*
 * Names the sixteen bits of a 16-bit word as ushort masks, from BIT0 = 1 up to BITF = 32768, so a
 * single flag can be set or tested with value & BITn instead of a bare number.
 */
namespace Brasatra.HartDevice.Dtm.Shared
{
    public static class DefinitionsOfBitNames
    {
        public const ushort BIT0 = 1;
        public const ushort BIT1 = 2;
        public const ushort BIT2 = 4;
        public const ushort BIT3 = 8;
        public const ushort BIT4 = 16;
        public const ushort BIT5 = 32;
        public const ushort BIT6 = 64;
        public const ushort BIT7 = 128;
        public const ushort BIT8 = 256;
        public const ushort BIT9 = 512;
        /// <summary>
        /// Bits ten to fifteen take the hex digits A to F as suffixes, so BITA is 1 &lt;&lt; 10 =
        /// 1024 and BITF is 1 &lt;&lt; 15.
        /// </summary>
        public const ushort BITA = 1024;
        public const ushort BITB = 2048;
        public const ushort BITC = 4096;
        public const ushort BITD = 8192;
        public const ushort BITE = 16384;
        public const ushort BITF = 32768;
    }
}
