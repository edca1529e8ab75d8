/*
 * Numeric function codes, grouped by purpose into basic, calibration and diagnostic sets, each
 * member carrying an explicit hexadecimal value.
 */
namespace Brasatra.PemSpecific.Dtm.Mappings
{
public enum BasicFunctions
{
        ToggleQuickEmptyPipe = 0x0411,
    AggressiveMeasuringMethod = 0x0414
}

public enum CalibrationFunctions
{
    /// <summary>
    /// The codes rise by one from 0x03fc to 0x040b, except that 0x0403 has no member.
    /// </summary>
    StartElectroCalibration = 0x03fc,
    EndElectroCalibration = 0x03fd,
    SaveElectroCalibration = 0x03fe,
    DeleteElectroCalibration = 0x03ff,
    StartZeroCalibration = 0x0400,
    EndZeroCalibration = 0x0401,
    SaveZeroCalibration = 0x0402,
    Start4mACalibration = 0x0404,
    End4mACalibration = 0x0405,
    Start20mACalibration = 0x0406,
    End20mACalibration = 0x0407,
    Start4mAMeasureCalibration = 0x0408,
    End4mAMeasureCalibration = 0x0409,
    Start20mAMeasureCalibration = 0x040a,
    End20mAMeasureCalibration = 0x040b
}

public enum DiagnosticsFunctions
{
    StartCurrentLoopTest = 0x041b,
    StopCurrentLoopTest = 0x041c,
    StartPulseOutputTest = 0x041d,
    StopPulseOutputTest = 0x041e,
    StartBinaryOutputsTest = 0x041f,
    StopBinaryOutputsTest = 0x0420,
    StartBinaryInputTest = 0x0421,
    StopBinaryInputTest = 0x0422,
    StartFlowTest = 0x0423,
    StopFlowTest = 0x0424,
    /// <summary>
    /// The LCD test codes 0x0419 and 0x041a come numerically before the other diagnostics, even
    /// though they are declared last.
    /// </summary>
    StartLcdTest = 0x0419,
    StopLcdTest = 0x041a
}
}
