/*
 * Holds two static lists of enumeration entries that pair signed unit codes with captions built
 * through ExtensionBase.C. Entries and BaseUnits overlap but are not the same: BaseUnits has a
 * code 0 entry, and each list has codes the other lacks. Some codes carry different captions in
 * the two lists, such as 14 or 13. Byte values above 127 appear as negative codes, which matches
 * the sbyte cast in ExtensionBase.UpdateValueFromSource.
 */
using System.Collections.Generic;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;
using static MpcSpecific.Dtm.ExtensionBase;

namespace Brasatra.MpcSpecific.Dtm
{
    public class UnitsEnumeration
    {
        /// <summary>
        /// The list is not sorted by code, and one caption can appear under several codes (°C at
        /// 32, 66 and -63), so a caption does not identify a single code. Example: a byte of 237
        /// read as sbyte is -19, the MPa entry.
        /// </summary>
        public static List<EnumerationEntry> Entries { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(1,     C("inH2O")),
            new EnumerationEntry(2,     C("inHg")),
            new EnumerationEntry(3,     C("")),
            new EnumerationEntry(4,     C("")),
            new EnumerationEntry(5,     C("mmHg")),
            new EnumerationEntry(6,     C("psi")),
            new EnumerationEntry(7,     C("bar")),
            new EnumerationEntry(8,     C("mbar")),
            new EnumerationEntry(9,     C("")),
            new EnumerationEntry(10,    C("")),
            new EnumerationEntry(11,    C("Pa")),
            new EnumerationEntry(12,    C("kPa")),
            new EnumerationEntry(13,    C("torr")),
            new EnumerationEntry(14,    C("atm")),
            new EnumerationEntry(32,    C("°C")),
            new EnumerationEntry(33,    C("°F")),
            new EnumerationEntry(34,    C("°Rk")),
            new EnumerationEntry(35,    C("°K")),
            new EnumerationEntry(36,    C("mV")),
            new EnumerationEntry(37,    C("Ω")),
            new EnumerationEntry(39,    C("mA")),
            new EnumerationEntry(58,    C("V")),
            new EnumerationEntry(66,    C("°C")),
            new EnumerationEntry(-93,   C("kΩ")),
            new EnumerationEntry(-111,  C("inH2O (60°F)")),
            new EnumerationEntry(-85,   C("mH2O (4°C)")),
            new EnumerationEntry(-63,   C("°C")),
            new EnumerationEntry(-26,    C("???")),
            new EnumerationEntry(-19,   C("MPa")),
            new EnumerationEntry(-18,    C("inH2O (4°C)")),
            new EnumerationEntry(-17,   C("mmH2O (4°C)")),
        };

        /// <summary>
        /// Each getter returns the same shared list instance, and List is mutable, so an entry
        /// added or removed by any caller changes it for every user; the same holds for Entries.
        /// </summary>
        public static List<EnumerationEntry> BaseUnits { get; } = new List<EnumerationEntry>
        {
            new EnumerationEntry(0,     C("-")),
            new EnumerationEntry(1,     C("inH2O (68°F)")),
            new EnumerationEntry(2,     C("inHg")),
            new EnumerationEntry(3,     C("FtH2O (68°F)")),
            new EnumerationEntry(4,     C("")),
            new EnumerationEntry(5,     C("mmHg")),
            new EnumerationEntry(6,     C("psi")),
            new EnumerationEntry(7,     C("bar")),
            new EnumerationEntry(8,     C("mbar")),
            new EnumerationEntry(9,     C("")),
            new EnumerationEntry(10,    C("")),
            new EnumerationEntry(11,    C("Pa")),
            new EnumerationEntry(12,    C("kPa")),
            new EnumerationEntry(13,    C("Torr")),
            new EnumerationEntry(14,    C("at")),
            new EnumerationEntry(32,    C("°C")),
            new EnumerationEntry(33,    C("°F")),
            new EnumerationEntry(34,    C("°Rk")),
            new EnumerationEntry(35,    C("°K")),
            new EnumerationEntry(36,    C("mV")),
            new EnumerationEntry(37,    C("Ω")),
            new EnumerationEntry(39,    C("mA")),
            new EnumerationEntry(49,    C("mm")),
            new EnumerationEntry(57,    C("%")),
            new EnumerationEntry(58,    C("V")),
            new EnumerationEntry(-113,  C("deg")),
            new EnumerationEntry(-93,   C("kΩ")),
            new EnumerationEntry(-85,   C("mH2O (4°C)")),
            new EnumerationEntry(-19,   C("MPa")),
            new EnumerationEntry(-18,   C("inH2O (4°C)")),
            new EnumerationEntry(-17,   C("mmH2O (4°C)"))
        };
    }
}
