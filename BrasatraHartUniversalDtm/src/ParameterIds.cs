namespace Brasatra.HartUniversal.Dtm
{
    /// <summary>
    /// Ids of the online parameters every HART device of the family has. Each text is the name
    /// without the "Id" suffix, which is also its resource key.
    /// </summary>
    public static class ParameterIds
    {
        #region Dynamic variables (command 3)

        /// <summary>The primary variable.</summary>
        public const string PrimaryVariableId = "PrimaryVariable";

        /// <summary>The loop current of the primary variable (mA).</summary>
        public const string PrimaryVariableLoopCurrentId = "PrimaryVariableLoopCurrent";

        /// <summary>The secondary variable.</summary>
        public const string SecondaryVariableId = "SecondaryVariable";

        /// <summary>The third (tertiary) variable.</summary>
        public const string ThirdVariableId = "ThirdVariable";

        /// <summary>The fourth (quaternary) variable.</summary>
        public const string FourthVariableId = "FourthVariable";

        #endregion

        #region Identification (command 0)

        /// <summary>The HART revision the device implements (command 0 byte 4).</summary>
        public const string UniversalRevisionId = "UniversalRevision";

        /// <summary>The device revision (command 0 byte 5).</summary>
        public const string DeviceRevisionId = "DeviceRevision";

        /// <summary>The software revision (command 0 byte 6).</summary>
        public const string SoftwareRevisionId = "SoftwareRevision";

        /// <summary>The hardware revision (command 0 byte 7, upper five bits).</summary>
        public const string HardwareRevisionId = "HardwareRevision";

        /// <summary>The device identification number (command 0 bytes 9 to 11).</summary>
        public const string DeviceIdentificationNumberId = "DeviceIdentificationNumber";

        #endregion

        #region Loop test (command 40)

        /// <summary>The fixed loop current (mA); writing 0 leaves the fixed-current mode.</summary>
        public const string FixedCurrentId = "FixedCurrent";

        #endregion
    }

    /// <summary>
    /// HART command numbers the user interface sends by name.
    /// </summary>
    public enum CommandNumbers : byte
    {
        /// <summary>Enter or exit the fixed current mode (loop test).</summary>
        LoopTest = 40,

        /// <summary>Perform a device reset.</summary>
        Reset = 42,

        /// <summary>Set the primary variable zero.</summary>
        SetPvZero = 43,

        /// <summary>Reset the configuration changed flag.</summary>
        ResetFlagPassive = 38
    }
}
