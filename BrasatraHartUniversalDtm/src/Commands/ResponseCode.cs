namespace Brasatra.HartUniversal.Dtm.Commands
{
    /// <summary>
    /// HART response codes (first status byte of an answer) that the user interface shows, and
    /// the two codes the DTM adds for a command without a device answer.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>The device gave no answer.</summary>
        NoAnswer = -1,

        /// <summary>The command could not be sent (communication error).</summary>
        CommunicationError = -2,

        /// <summary>Success.</summary>
        Success = 0,

        /// <summary>Invalid selection.</summary>
        InvalidSelection = 2,

        /// <summary>Passed parameter too large.</summary>
        PassedParameterTooLarge = 3,

        /// <summary>Passed parameter too small.</summary>
        PassedParameterTooSmall = 4,

        /// <summary>Too few data bytes received.</summary>
        TooFewDataBytes = 5,

        /// <summary>Device-specific command error.</summary>
        DeviceSpecificCommandError = 6,

        /// <summary>In write protect mode.</summary>
        InWriteProtectMode = 7,

        /// <summary>Warning: set to nearest possible value.</summary>
        SetToNearestPossibleValue = 8,

        /// <summary>Incorrect loop current mode or value, or configuration change counter mismatch.</summary>
        IncorrectLoopCurrentMode = 9,

        /// <summary>In multidrop mode (loop current not active).</summary>
        InMultidropMode = 11,

        /// <summary>Access restricted (wrong protect code).</summary>
        AccessRestricted = 16,

        /// <summary>Device is busy.</summary>
        Busy = 32,

        /// <summary>Command not implemented.</summary>
        CommandNotImplemented = 64
    }
}
