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

        /// <summary>The fourth (quaternary) variable.</summary>
        public const string FourthVariableId = "FourthVariable";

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
