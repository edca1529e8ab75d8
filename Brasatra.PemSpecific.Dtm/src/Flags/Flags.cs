/*
 * Bit-flag and mode enumerations for device status, alarms, binary inputs and outputs, event
 * archive entries, dosing status and PWM output modes. They are plain value sets with no code of
 * their own. Where members carry Description attributes, that text sits next to the numeric value
 * it labels, so a value and its text stay paired.
 */
using System;
using System.ComponentModel;

namespace Brasatra.PemSpecific.Dtm.Flags
{
    /// <summary>
    /// Every member has its own bit, so several alarms can be ORed into one value: EmptyPipe |
    /// LowFlow = 0x05.
    /// </summary>
    public enum ActiveAlarms
    {
        EmptyPipe = 0x01,
        NotFullPipe = 0x02,
        LowFlow = 0x04,
        FrontEndError = 0x08,
        SensorError = 0x10,
        FlashError = 0x20,
        CoilError = 0x40,
        MaxFlowLimitExceeded = 0x80,
        MinFlowLimitExceeded = 0x100,
        MaxSpeedLimitExceeded = 0x200,
        MinSpeedLimitExceeded = 0x400,
        MaxTotalPLimitExceeded = 0x800,
        MaxTotalMLimitExceeded = 0x1000
    }

    public enum BinaryInputStates
    {
        Input1 = 0x01
    }

    /// <summary>
    /// Values run in order from 0, so EmptyPipe = 0, FlowHigherThan = 7, Dosing = 11 and PulseDir =
    /// 12. Inserting or reordering a member shifts every value after it.
    /// </summary>
    public enum BinaryOutputModes
    {
        [Description("Empty pipe")]
        EmptyPipe = 0x00,
        [Description("Low flow")]
        LowFlow,
        [Description("Unfil. pipe")]
        UnfillPipe,
        [Description("Errors all")]
        AllErrors,
        [Description("Coil error")]
        CoilError,
        [Description("I saturat.")]
        CurrentLoopSaturated,
        [Description("Direction")]
        FlowDirection,
        [Description("Q > value")]
        FlowHigherThan,
        [Description("Q < value")]
        FlowLowerThan,
        [Description("TP > value")]
        TotalizerPExceeded,
        [Description("TM > value")]
        TotalizerMExceeded,
        [Description("Dosing")]
        Dosing,
        [Description("Pulse dir")]
        PulseDir
    }

    /// <summary>
    /// Each output has its own bit, so both outputs on give 0x03.
    /// </summary>
    public enum BinaryOutputsStates
    {
        Output1 = 0x01,
        Output2 = 0x02
    }

    /// <summary>
    /// Only bits 0x04 to 0x80 have names, and they are listed from the highest bit down.
    /// </summary>
    public enum PemInfoFlags : uint
    {
        MEASUREMENT_BOARD_ERROR = 0x00000080, 
        SENSOR_ERROR = 0x00000040, 
        SENSOR_COIL_ERROR = 0x00000020, 
        FLASH_ERROR = 0x00000010, 
        EMPTY_PIPE_FAULT = 0x00000008, 
        INCOMPLETE_FILLED_PIPE = 0x00000004, 
    }

    /// <summary>
    /// One bit per event, running from 0x01 to 0x2000, so one value can hold several events.
    /// </summary>
    public enum EventsArchiveFlags
    {
        DeviceStarted = 0x00000001,
        Login = 0x00000002,
        StatusOk = 0x00000004,
        FrontEndError = 0x00000008,
        SensorError = 0x00000010,
        MemoryError = 0x00000020,
        EmptyPipeDetected = 0x00000040,
        NotFillPipeDetected = 0x00000080,
        UserCountersCleared = 0x00000100,
        SetDefault = 0x00000200,
        SetFactory = 0x00000400,
        NewCalibrationCoefficients = 0x00000800,
        SensorCoilError = 0x00001000,
        LowFlowDetected = 0x00002000
    }

    /// <summary>
    /// Bits 0 to 3 describe channel 1 and bits 4 to 7 describe channel 2, each channel-2 member
    /// being its channel-1 counterpart shifted left by 4. For example, Channel1Ready |
    /// DosingEnabledByChannel1 = 3.
    /// </summary>
    [Flags]
    public enum DosageStatusFlags
    {
        [Description("Aktywne wyjście statusowe 2")]
        StatusOutput2Active = 128,
        [Description("Zatrzymane dozowanie za pomocą kanału nr 2")]
        DosingStoppedByChannel2 = 64,
        [Description("Włączone dozowanie za pomocą kanału nr 2")]
        DosingEnabledByChannel2 = 32,
        [Description("Gotowość kanału dozowania nr 2")]
        Channel2Ready = 16,
        [Description("Aktywne wyjście statusowe 1")]
        StatusOutput1Active = 8,
        [Description("Zatrzymane dozowanie za pomocą kanału nr 1")]
        DosingStoppedByChannel1 = 4,
        [Description("Włączone dozowanie za pomocą kanału nr 1")]
        DosingEnabledByChannel1 = 2,
        [Description("Gotowość kanału dozowania nr 1")]
        Channel1Ready = 1
    }

    /// <summary>
    /// Values run from Frequency = 0 to Modulo = 4 in declaration order.
    /// </summary>
    public enum PwmOutputModes
    {
        Frequency = 0, 
        Percent, 
        Positive, 
        Negative, 
        Modulo
    }
}
