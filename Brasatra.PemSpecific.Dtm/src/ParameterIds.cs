/*
 * Holds the text identifiers of device parameters as public static string fields of one static
 * class, grouped by region for measured values, identification, measuring modes, units, screens,
 * configuration, current loop, pulse and binary outputs, binary input, Modbus, filtration, dosing,
 * archives, tests and calibration. Each field is a plain literal with no logic, no shared state
 * and no required call order. Apart from the two dosing mode fields, every value equals its field
 * name with the trailing Id removed. Because the fields are static and not const, callers read
 * each value at run time rather than having a copy compiled into their own code.
 */
namespace Brasatra.PemSpecific.Dtm
{
	/// <summary>
	/// IDkę parametrów.
	/// </summary>
	public static class ParameterIds
	{
		#region Measured values

		/// <summary>
		/// The one-letter values in this region are separate strings from longer values that begin
		/// the same way, such as Qmax, Vmax or V1 further down.
		/// </summary>
		public static string QId = "Q"; // objętościowe natężenie przepływu
		public static string InfoFlagsId = "InfoFlags";
		public static string SId = "S"; // objętość
		public static string SPlusId = "SPlus"; // suma dodatnich objętości
		public static string SMinusId = "SMinus"; // suma ujemnych objętości
		/// <summary>
		/// The US, USPlus and USMinus values repeat the S, SPlus and SMinus pattern with a
		/// two-letter prefix.
		/// </summary>
		public static string USId = "US"; // impulsy
		public static string USPlusId = "USPlus"; // suma dodatnich impulsów
		public static string USMinusId = "USMinus"; // suma ujemnych impulsów
		public static string VId = "V"; // prędkość przepływu

		#endregion

		#region Information about parameters

		/// <summary>
		/// LowCutFlow and LowCutFlowValue are two independent literals. The second is not built
		/// from the first, so renaming one leaves the other unchanged.
		/// </summary>
		public static string LowCutFlowId = "LowCutFlow";
		public static string LowCutFlowValueId = "LowCutFlowValue";
		public static string FilterModeForQId = "FilterModeForQ";
		public static string FilterConstatTimeId = "FilterConstatTime";
		public static string DeviceWorkTimeId = "DeviceWorkTime";
		public static string UserDeviceWorkTimeId = "UserDeviceWorkTime";
		public static string BinaryInputStateId = "BinaryInputState";
		public static string BinaryOutputStateId = "BinaryOutputState";

		#endregion

		#region Device identification

		/// <summary>
		/// Regions only group fields in the source. CurrentLoopValue sits under identification, and
		/// moving any field to another region changes neither its value nor how it is accessed.
		/// </summary>
		public static string CurrentLoopValueId = "CurrentLoopValue";
		public static string SerialNumberId = "SerialNumber";
		public static string HardwareVersionId = "HardwareVersion";
		public static string SoftwareVersionId = "SoftwareVersion";
		public static string SoftwareRevisionId = "SoftwareRevision";
		public static string FrontendHardwareVersionId = "FrontendHardwareVersion";
		public static string FrontendSoftwareVersionId = "FrontendSoftwareVersion";
		public static string CrcId = "Crc";

		#endregion

		#region Switches of measuring modes

		/// <summary>
		/// Detection settings come as an Enabled id paired with a Value id, as with
		/// EmptyPipeDetection and ZeroDetection. LowFlowDetectionEnabled is paired with
		/// LowLevelValue, which uses a different base name.
		/// </summary>
		public static string LowFlowDetectionEnabledId = "LowFlowDetectionEnabled";
		public static string LowLevelValueId = "LowLevelValue";
		public static string EmptyPipeDetectionEnabledId = "EmptyPipeDetectionEnabled";
		public static string EmptyPipeDetectionValueId = "EmptyPipeDetectionValue";
		public static string ThresholdEmptyPipeId = "ThresholdEmptyPipe";
		public static string BasisEmptyPipeId = "BasisEmptyPipe";
		/// <summary>
		/// QuickEmptyPipe and AggressiveMeasuring each have a State id and an InProgress id that
		/// differ only in that suffix.
		/// </summary>
		public static string QuickEmptyPipeStateId = "QuickEmptyPipeState";
		public static string QuickEmptyPipeInProgressId = "QuickEmptyPipeInProgress";
		public static string AggressiveMeasuringStateId = "AggressiveMeasuringState";
		public static string AggressiveMeasuringInProgressId = "AggressiveMeasuringInProgress";
		public static string ZeroDetectionEnabledId = "ZeroDetectionEnabled";
		public static string ZeroDetectionValueId = "ZeroDetectionValue";

		#endregion

		#region Switches units of measuring

		/// <summary>
		/// Totalizers, flow and flow speed each get a Unit id here and a DisplayFormat id below,
		/// listed in the same order.
		/// </summary>
		public static string TotalizersUnitId = "TotalizersUnit";
		public static string FlowUnitId = "FlowUnit";
		public static string FlowSpeedUnitId = "FlowSpeedUnit";
		public static string TotalizersDisplayFormatId = "TotalizersDisplayFormat";
		public static string FlowDisplayFormatId = "FlowDisplayFormat";
		public static string FlowSpeedDisplayFormatId = "FlowSpeedDisplayFormat";
		/// <summary>
		/// UserUnit, UserUnitCoefficient and UserUnitCoefficientUnit share a prefix, and each
		/// extends the one before. A prefix match on UserUnit would hit all three, so each value
		/// has to be matched whole.
		/// </summary>
		public static string UserUnitId = "UserUnit";
		public static string UserUnitCoefficientId = "UserUnitCoefficient";
		public static string UserUnitCoefficientUnitId = "UserUnitCoefficientUnit";

		#endregion

		#region Screens settings

		public static string MainScreenId = "MainScreen";
		public static string SwitchScreensIntervalId = "SwitchScreensInterval";
		/// <summary>
		/// DateTime here is only a string value and has no link to the System.DateTime type.
		/// </summary>
		public static string DateTimeId = "DateTime";
		public static string UserPinId = "UserPin";
		public static string DeviceLanguageId = "DeviceLanguage";

		#endregion

		#region Configuration parameters

		/// <summary>
		/// FiPipeOld and FiPipeNew differ only in their last word.
		/// </summary>
		public static string FiPipeOldId = "FiPipeOld";
		public static string FiPipeNewId = "FiPipeNew";
		public static string SensorTypeId = "SensorType";
		/// <summary>
		/// Here max and min are lower case, while PwmMinFlow and PwmMaxFlow capitalise them, so
		/// each value must be written with exactly the casing shown.
		/// </summary>
		public static string QmaxId = "Qmax";
		public static string QminId = "Qmin";
		public static string VmaxId = "Vmax";
		public static string VminId = "Vmin";
		public static string TPId = "TP";
		public static string TMId = "TM";
		public static string AdminPinId = "AdminPin";
		/// <summary>
		/// ActiveAlarms and ActiveAlarm differ only by the final s and are distinct values.
		/// </summary>
		public static string ActiveAlarmsId = "ActiveAlarms";
		public static string ActiveAlarmId = "ActiveAlarm";

		#endregion

		#region Current Loop

		public static string CurrentLoopEnabledId = "CurrentLoopEnabled";
		public static string CurrentLoopModeId = "CurrentLoopMode";
		public static string CurrentLoopAlarmEnabledId = "CurrentLoopAlarmEnabled";
		public static string CurrentLoopAlarmId = "CurrentLoopAlarm";
		public static string UserAlarmValueId = "UserAlarmValue";
		/// <summary>
		/// The digits and the lower-case m with upper-case A are part of the value. The same
		/// spelling appears in CoefficientLoop4mA and CoefficientLoop20mA in the calibration
		/// region.
		/// </summary>
		public static string FlowFor4mAId = "FlowFor4mA";
		public static string FlowFor20mAId = "FlowFor20mA";

		#endregion

		#region Pulse Outputs

		/// <summary>
		/// The pulse and PWM outputs each have their own mode and polarity ids, so
		/// PulseOutputPolarity and PwmOutputPolarity are not interchangeable.
		/// </summary>
		public static string PulseOutputEnabledId = "PulseOutputEnabled";
		public static string PulseOutputModeId = "PulseOutputMode";
		public static string PulseWidthId = "PulseWidth";
		public static string PulseOutputPolarityId = "PulseOutputPolarity";
		public static string LiquidVolumePerPulseId = "LiquidVolumePerPulse";
		public static string PwmOutputModeId = "PwmOutputMode";
		public static string PwmMinFlowId = "PwmMinFlow";
		public static string PwmMaxFlowId = "PwmMaxFlow";
		public static string PwmFrequencyId = "PwmFrequency";
		public static string PwmOutputPolarityId = "PwmOutputPolarity";
		public static string PwmFillId = "PwmFill";

		#endregion

		#region Binary Outputs

		/// <summary>
		/// Outputs 1 and 2 each have five ids with matching suffixes. The ids for the two outputs
		/// differ only in the digit.
		/// </summary>
		public static string BinaryOutput1EnabledId = "BinaryOutput1Enabled";
		public static string BinaryOutput1ModeId = "BinaryOutput1Mode";
		public static string BinaryOutput1ParamId = "BinaryOutput1Param";
		public static string BinaryOutput1DelayId = "BinaryOutput1Delay";
		public static string BinaryOutput1PolarityId = "BinaryOutput1Polarity";
		public static string BinaryOutput2EnabledId = "BinaryOutput2Enabled";
		public static string BinaryOutput2ModeId = "BinaryOutput2Mode";
		public static string BinaryOutput2ParamId = "BinaryOutput2Param";
		public static string BinaryOutput2DelayId = "BinaryOutput2Delay";
		public static string BinaryOutput2PolarityId = "BinaryOutput2Polarity";

		#endregion

		#region Binary Input

		/// <summary>
		/// These binary input values carry no Binary prefix. Delay is a bare word, distinct from
		/// BinaryOutput1Delay and BinaryOutput2Delay.
		/// </summary>
		public static string InputEnabledId = "InputEnabled";
		public static string InputModeId = "InputMode";
		public static string DelayId = "Delay";

		#endregion

		#region Modbus

		/// <summary>
		/// Only ModbusEnabled, ModbusAddress and ModbusMode include the Modbus prefix. BaudRate and
		/// DataFormat are unprefixed.
		/// </summary>
		public static string ModbusEnabledId = "ModbusEnabled";
		public static string ModbusAddressId = "ModbusAddress";
		public static string BaudRateId = "BaudRate";
		public static string ModbusModeId = "ModbusMode";
		public static string DataFormatId = "DataFormat";

		#endregion

		#region Filtration

		/// <summary>
		/// LCD, current loop, PWM and Modbus each get a FilterMode id and a FilterDelay id. These
		/// are separate from FilterModeForQ and FilterConstatTime in the parameter information
		/// region.
		/// </summary>
		public static string LcdFilterModeId = "LcdFilterMode";
		public static string LcdFilterDelayId = "LcdFilterDelay";
		public static string CurrentLoopFilterModeId = "CurrentLoopFilterMode";
		public static string CurrentLoopFilterDelayId = "CurrentLoopFilterDelay";
		public static string PwmFilterModeId = "PwmFilterMode";
		public static string PwmFilterDelayId = "PwmFilterDelay";
		public static string ModbusFilterModeId = "ModbusFilterMode";
		public static string ModbusFilterDelayId = "ModbusFilterDelay";
		public static string PrefiltrationId = "Prefiltration";

		#endregion

		#region Dosaging

		/// <summary>
		/// Start, stop and reload dosing values use the Dosing form without a Command suffix,
		/// unlike most start ids in the test region.
		/// </summary>
		public static string DosageEnabledId = "DosageEnabled";
		public static string StartDosingId = "StartDosing";
		public static string StopDosingId = "StopDosing";
		public static string ReloadDosingId = "ReloadDosing";
		public static string Counter1Id = "Counter1";
		public static string Counter2Id = "Counter2";
		public static string DosageFlagsId = "DosageFlags";
		/// <summary>
		/// This field and the next one break the file's naming rule. Their values are WorkMode and
		/// ControlMode, without the Dosage prefix that appears in their field names.
		/// </summary>
		public static string DosageWorkModeId = "WorkMode";
		public static string DosageControlModeId = "ControlMode";
		/// <summary>
		/// V1, V2 and V3 are distinct from the single-letter V in the measured values region.
		/// </summary>
		public static string V1Id = "V1";
		public static string V2Id = "V2";
		public static string V3Id = "V3";
		public static string DP1Id = "DP1";
		public static string DP2Id = "DP2";

		#endregion

		#region Events Archive

		/// <summary>
		/// The events archive has ActiveEventsArchive, which the measurements archive lacks. The
		/// measurements archive instead has an interval id. Both archives share the Enabled,
		/// ContinuousRecording, NumberOf...Records and Clear pattern.
		/// </summary>
		public static string EventsArchiveEnabledId = "EventsArchiveEnabled";
		public static string ActiveEventsArchiveId = "ActiveEventsArchive";
		public static string ContinuousRecordingOfEventsId = "ContinuousRecordingOfEvents";
		public static string NumberOfEventsArchiveRecordsId = "NumberOfEventsArchiveRecords";
		public static string ClearEventsArchiveId = "ClearEventsArchive";

		#endregion

		#region Meansurements Archive

		/// <summary>
		/// Each value here names Measurements in full, matching the Events pattern above, so the
		/// two archives never share a value.
		/// </summary>
		public static string MeasurementsArchiveEnabledId = "MeasurementsArchiveEnabled";
		public static string ContinuousRecordingOfMeasurementsId = "ContinuousRecordingOfMeasurements";
		public static string MeasurementsArchiveIntervalId = "MeasurementsArchiveInterval";
		public static string NumberOfMeasurementsArchiveRecordsId = "NumberOfMeasurementsArchiveRecords";
		public static string ClearMeasurementsArchiveId = "ClearMeasurementsArchive";

		#endregion

		#region Test parameters

		/// <summary>
		/// Several test ids repeat an output setting name with a Test suffix, for example
		/// PulseWidthTest alongside PulseWidth and PwmFillTest alongside PwmFill.
		/// </summary>
		public static string LoopCurrentTestId = "LoopCurrentTest";
		public static string StartCurrentLoopTestCommandId = "StartCurrentLoopTestCommand";
		public static string StopCurrentLoopTestId = "StopCurrentLoopTest";
		public static string PulseOutputModeTestId = "PulseOutputModeTest";
		public static string PulseWidthTestId = "PulseWidthTest";
		public static string PulseOutputPolarityTestId = "PulseOutputPolarityTest";
		public static string PwmFrequencyTestId = "PwmFrequencyTest";
		public static string PwmFillTestId = "PwmFillTest";
		public static string PwmOutputPolarityTestId = "PwmOutputPolarityTest";
		/// <summary>
		/// Start ids in this region end in Command, but the matching Stop ids do not. One id cannot
		/// be made from the other just by swapping Start for Stop.
		/// </summary>
		public static string StartPulseOutputTestCommandId = "StartPulseOutputTestCommand";
		public static string StopPulseOutputTestId = "StopPulseOutputTest";
		public static string Output1StateId = "Output1State";
		public static string Output2StateId = "Output2State";
		public static string StartBinaryOutputsTestCommandId = "StartBinaryOutputsTestCommand";
		public static string StopBinaryOutputsTestId = "StopBinaryOutputsTest";
		public static string InputStateId = "InputState";
		public static string StartBinaryInputTestCommandId = "StartBinaryInputTestCommand";
		public static string StopBinaryInputTestId = "StopBinaryInputTest";
		public static string FlowTestId = "FlowTest";
		public static string StartFlowTestCommandId = "StartFlowTestCommand";
		public static string StopFlowTestId = "StopFlowTest";
		/// <summary>
		/// StartLcdTest is the only start id in the test region without the Command suffix.
		/// </summary>
		public static string StartLcdTestId = "StartLcdTest";
		public static string StopLcdTestId = "StopLcdTest";

		#endregion

		#region Calibration

		/// <summary>
		/// Most calibration values start with Calibration. The four loop coefficient values at the
		/// end start with Coefficient instead.
		/// </summary>
		public static string CalibrationInProgressId = "CalibrationInProgress";
		public static string CalibrationStatusId = "CalibrationStatus";
		public static string CalibrationCoefficientElectPeriodicId = "CalibrationCoefficientElectPeriodic";
		public static string CalibrationCoefficientElectId = "CalibrationCoefficientElect";
		public static string CalibrationZeroTimeId = "CalibrationZeroTime";
		public static string CalibrationCoefficientAId = "CalibrationCoefficientA";
		public static string CalibrationCoefficientBId = "CalibrationCoefficientB";
		public static string CalibrationCoefficientPeriodicBId = "CalibrationCoefficientPeriodicB";
		public static string CalibrationCoefficientVId = "CalibrationCoefficientV";
		public static string CalibrationCoefficientFlangeId = "CalibrationCoefficientFlange";
		public static string CalibrationCoefficientLoopPeriodicId = "CalibrationCoefficientLoopPeriodic";
		public static string CoefficientLoop4mAId = "CoefficientLoop4mA";
		public static string CoefficientLoop20mAId = "CoefficientLoop20mA";
		/// <summary>
		/// The Measured variants are separate values from CoefficientLoop4mA and
		/// CoefficientLoop20mA above, differing by the inserted word.
		/// </summary>
		public static string CoefficientMeasuredLoop4mAId = "CoefficientMeasuredLoop4mA";
		public static string CoefficientMeasuredLoop20mAId = "CoefficientMeasuredLoop20mA";
		#endregion
	}
}
