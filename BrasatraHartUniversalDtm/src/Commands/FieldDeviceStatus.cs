using System;

namespace Brasatra.HartUniversal.Dtm.Commands
{
    /// <summary>
    /// The bits of the field device status (second status byte of every HART answer).
    /// </summary>
    [Flags]
    public enum FieldDeviceStatus : byte
    {
        /// <summary>The primary variable is out of its limits.</summary>
        PrimaryVariableOutOfLimits = 0x01,

        /// <summary>A variable other than the primary one is out of its limits.</summary>
        NonPrimaryVariableOutOfLimits = 0x02,

        /// <summary>The loop current is saturated.</summary>
        LoopCurrentSaturated = 0x04,

        /// <summary>The loop current is fixed.</summary>
        LoopCurrentFixed = 0x08,

        /// <summary>More status is available (command 48).</summary>
        MoreStatusAvailable = 0x10,

        /// <summary>The device has made a cold start.</summary>
        ColdStart = 0x20,

        /// <summary>The configuration has changed.</summary>
        ConfigurationChanged = 0x40,

        /// <summary>The device is malfunctioning.</summary>
        DeviceMalfunction = 0x80
    }
}
