using System.Collections.Generic;
using SydaRio.DtmManager.Parameter.Types;
using static MpcSpecific.Dtm.ExtensionBase;

namespace Brasatra.MpcSpecific.Dtm
{
    /// <summary>
    /// Option lists of the values packed into the auxiliary coefficients. Each entry value is the
    /// raw byte (or bit field) the device stores.
    /// </summary>
    public static class ParametersEnumeration
    {
        public static List<EnumerationEntry> TransferFunctions { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("Linear")),
            new EnumerationEntry(1, T("SquareRoot"))
        };

        /// <summary>
        /// Baud rate codes sent by function 103; 0 means the rate is set by the RS mode byte and is
        /// skipped when read.
        /// </summary>
        public static List<EnumerationEntry> BaudRates { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(1, C("1200")),
            new EnumerationEntry(2, C("2400")),
            new EnumerationEntry(3, C("4800")),
            new EnumerationEntry(4, C("9600")),
            new EnumerationEntry(5, C("19200")),
            new EnumerationEntry(6, C("38400")),
            new EnumerationEntry(7, C("57600")),
            new EnumerationEntry(8, C("115200"))
        };

        /// <summary>
        /// Values are the parity bits of the RS mode byte (ExtensionBase.RSMode2).
        /// </summary>
        public static List<EnumerationEntry> Parities { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("EvenOneStop")),
            new EnumerationEntry(2, T("NoneTwoStop")),
            new EnumerationEntry(4, T("OddOneStop"))
        };

        public static List<EnumerationEntry> LocalOperations { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("Disabled")),
            new EnumerationEntry(1, T("Enabled"))
        };

        public static List<EnumerationEntry> Configurations { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("Standard")),
            new EnumerationEntry(1, T("User"))
        };

        /// <summary>
        /// One bit (bit 0 of byte 1).
        /// </summary>
        public static List<EnumerationEntry> Lcd1Variables { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, C("PV")),
            new EnumerationEntry(1, C("%"))
        };

        /// <summary>
        /// Five bits (bits 1-5 of byte 1).
        /// </summary>
        public static List<EnumerationEntry> Lcd2Variables { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("None")),
            new EnumerationEntry(1, C("PV")),
            new EnumerationEntry(2, C("%")),
            new EnumerationEntry(3, C("mA")),
            new EnumerationEntry(4, T("Temperature"))
        };

        /// <summary>
        /// 0 leaves the stored decimal point unchanged when written (ExtensionBase.UpdateCoeffLcd).
        /// </summary>
        public static List<EnumerationEntry> DecimalPoints { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0, T("Auto")),
            new EnumerationEntry(1, C("0")),
            new EnumerationEntry(2, C("0.0")),
            new EnumerationEntry(3, C("0.00")),
            new EnumerationEntry(4, C("0.000")),
            new EnumerationEntry(5, C("0.0000"))
        };
    }
}
