using System.Collections.Generic;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Types;

namespace Brasatra.MptSpecific.Dtm
{
    /// <summary>
    /// Ids of the online parameters of the temperature transmitters (Mpt electronics): the input
    /// configuration and the sensor trim points of inputs 1 and 2.
    /// </summary>
    public static class ParameterIds
    {
        #region Input configuration (commands 142/143)

        /// <summary>The sensor type of the inputs.</summary>
        public const string InputRangesId = "InputRanges";

        /// <summary>The sensor connection; values above 2 use input 2 too.</summary>
        public const string SensorConnectionsId = "SensorConnections";

        /// <summary>The cold junction compensation.</summary>
        public const string CJCTypesId = "CJCTypes";

        #endregion

        #region Sensor trim points (command 80)

        /// <summary>The sensor lower trim point of input 1.</summary>
        public const string SensorLowerTrimPointInput1Id = "SensorLowerTrimPointInput1";

        /// <summary>The sensor upper trim point of input 1.</summary>
        public const string SensorUpperTrimPointInput1Id = "SensorUpperTrimPointInput1";

        /// <summary>The sensor lower trim point of input 2.</summary>
        public const string SensorLowerTrimPointInput2Id = "SensorLowerTrimPointInput2";

        /// <summary>The sensor upper trim point of input 2.</summary>
        public const string SensorUpperTrimPointInput2Id = "SensorUpperTrimPointInput2";

        #endregion
    }

    /// <summary>
    /// The entries of the Mpt input configuration; the value is the byte the device keeps.
    /// </summary>
    public static class ParametersEnumeration
    {
        /// <summary>The sensor types.</summary>
        public static readonly List<EnumerationEntry> InputRanges = Entries("Pt100", "Pt500", "Pt1000", "Ni100", "ThermocoupleJ", "ThermocoupleK", "ThermocoupleN", "ThermocoupleS", "Millivolts", "Ohms");

        /// <summary>The sensor connections: one input (0..2) or two inputs (3, 4).</summary>
        public static readonly List<EnumerationEntry> SensorConnections = Entries("TwoWire", "ThreeWire", "FourWire", "TwoTimesTwoWire", "TwoTimesThreeWire");

        /// <summary>The cold junction compensations.</summary>
        public static readonly List<EnumerationEntry> CJCTypes = Entries("CjcInternal", "CjcExternal", "CjcFixed");

        private static List<EnumerationEntry> Entries(params string[] tokens)
        {
            var entries = new List<EnumerationEntry>();
            for (int i = 0; i < tokens.Length; i++)
            {
                entries.Add(new EnumerationEntry(i, new ResourceToken("", tokens[i])));
            }

            return entries;
        }
    }
}
