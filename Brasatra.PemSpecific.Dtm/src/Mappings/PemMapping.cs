/*
 * Builds the Modbus address table for one device type. SetupBusMapping appends one entry per
 * device parameter to the inherited Mappings list, and GetMappings hands that list out. Each entry
 * ties a ParameterIds key to a coil number, or to a 32-bit holding-register address with a pair of
 * read and write converters. Coils carry on/off flags, while holding registers carry floats,
 * integers or text values such as PINs, hex strings and time spans. This class adds entries only
 * in SetupBusMapping, and nothing here clears the list first.
 */
using System.Collections.Generic;
using Brasatra.ModbusDevice.Dtm.Shared;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace Brasatra.PemSpecific.Dtm.Mappings
{
    /// <summary>
    /// Inherits the Mappings list and the CreateHoldingRegisterParameterMapping and
    /// CreateCoilParameterMapping factories from ModbusBusMappingModel; it declares no fields of
    /// its own, so that list is its only state.
    /// </summary>
    public class PemMapping : ModbusBusMappingModel
    {
        /// <summary>
        /// Adds no entries; an instance holds whatever the base constructor leaves in Mappings
        /// until SetupBusMapping runs.
        /// </summary>
        public PemMapping()
        {
        }

        /// <summary>
        /// Appends entries in the order written, which in several blocks is not address order.
        /// Mappings is not cleared first, so each call on the same instance appends the whole table
        /// again. Each holding-register entry's generic argument must agree with its converters:
        /// float goes with ConvertToSingle/ConvertFromSingle, int with
        /// ConvertToInt32/ConvertFromInt32, and string with the ModbusConverters pairs. When a
        /// parameter's type changes, change all three together.
        /// </summary>
        public override void SetupBusMapping()
        {
            // Each holding-register entry passes an address, then 0 and 32, then a read converter
            // and a write converter. Neighbouring entries sit two addresses apart (3999, 4001,
            // 4003 and so on), which fits a 32-bit value spread over two 16-bit holding registers.
            // If so, a new entry at 4000 would overlap the entries at 3999 and 4001.
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.QId, 3999, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // InfoFlagsId goes through ConvertToInt32, so the two registers that hold a float for
            // its neighbours are taken here as one signed 32-bit integer. Any reading of
            // individual bits is up to the code that uses the parameter.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.InfoFlagsId, 4001, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.SId, 4003, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.SPlusId, 4005, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.SMinusId, 4007, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.USId, 4009, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.USPlusId, 4011, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.USMinusId, 4013, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.VId, 4015, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // The run jumps from 4015 to 5031; the entries at 5031, 5033 and 5035 again step by
            // two, two integer states followed by a float loop value.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryInputStateId, 5031, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutputStateId, 5033, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CurrentLoopValueId, 5035, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));

            // The run resumes at 4019 after the last 40xx entry at 4015, so this table maps
            // nothing at 4017; both filter settings are plain integers.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FilterModeForQId, 4019, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FilterConstatTimeId, 4021, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            
            // Work-time values use ModbusConverters rather than ModbusMappingConverters, and the
            // generic argument is string. The value the rest of the program sees is therefore what
            // ConvertToTimeSpan makes of the registers at 4027 (4029 on the next line), and writes
            // go back through ConvertFromTimeSpan.
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.DeviceWorkTimeId, 4027, 0, 32, ModbusConverters.ConvertToTimeSpan, ModbusConverters.ConvertFromTimeSpan));
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.UserDeviceWorkTimeId, 4029, 0, 32, ModbusConverters.ConvertToTimeSpan, ModbusConverters.ConvertFromTimeSpan));

            // The identification block runs from 5849 to 5861 in steps of two. Types are mixed:
            // HardwareVersionId and SoftwareVersionId are floats, while SoftwareRevisionId and
            // FrontendHardwareVersionId are integers, so one version value cannot be assumed to
            // decode like its neighbour.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.SerialNumberId, 5849, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.HardwareVersionId, 5851, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.SoftwareVersionId, 5853, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.SoftwareRevisionId, 5855, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FrontendHardwareVersionId, 5857, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // FrontendSoftwareVersionId and CrcId are held as strings through ConvertToHex and
            // ConvertFromHex. Code that compares or edits them works with the converter's text
            // form, not with a number.
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.FrontendSoftwareVersionId, 5859, 0, 32, ModbusConverters.ConvertToHex, ModbusConverters.ConvertFromHex));
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.CrcId, 5861, 0, 32, ModbusConverters.ConvertToHex, ModbusConverters.ConvertFromHex));

            // Coil entries take only an id and a coil number, with no converters or width. The
            // three detection switches sit on consecutive coils 999, 1000 and 1001. Each is listed
            // just before the holding register with its value (5101, 5103, 5105), so the enable
            // flag and its setting live in different Modbus tables.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.LowFlowDetectionEnabledId, 999));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.LowLevelValueId, 5101, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.EmptyPipeDetectionEnabledId, 1000));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.EmptyPipeDetectionValueId, 5103, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.ZeroDetectionEnabledId, 1001));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.ZeroDetectionValueId, 5105, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // Unit selections (5107, 5109, 5111) and display formats (5117, 5119, 5121) are
            // integers. The user-unit pair at 5113 and 5115, listed further down, sits between the
            // two groups in address space.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.TotalizersUnitId, 5107, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FlowUnitId, 5109, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FlowSpeedUnitId, 5111, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.TotalizersDisplayFormatId, 5117, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FlowDisplayFormatId, 5119, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FlowSpeedDisplayFormatId, 5121, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // UserUnitId goes through ConvertToString and ConvertFromString with the same 32 width
            // as every other register entry, while its coefficient at 5115 is a float.
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.UserUnitId, 5113, 0, 32, ModbusConverters.ConvertToString, ModbusConverters.ConvertFromString));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.UserUnitCoefficientId, 5115, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // The empty-pipe threshold and basis are floats at 5129 and 5131, separate from
            // EmptyPipeDetectionValueId at 5103, which is an integer.
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.ThresholdEmptyPipeId, 5129, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.BasisEmptyPipeId, 5131, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // Quick empty pipe and aggressive measuring each have a state coil and an in-progress
            // coil (1040/1042 and 1043/1045); this table maps nothing on coils 1041 and 1044.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.QuickEmptyPipeStateId, 1040));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.QuickEmptyPipeInProgressId, 1042));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.AggressiveMeasuringStateId, 1043));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.AggressiveMeasuringInProgressId, 1045));
            // The screen settings at 5123 and 5125 fill the space between the display formats,
            // which end at 5121, and DeviceLanguageId at 5127 added below.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.MainScreenId, 5123, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.SwitchScreensIntervalId, 5125, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));

            // The device clock is split over six integer registers whose ids are DateTimeId plus a
            // suffix. The suffixes use the letters of .NET custom date-time formats, so case
            // matters: DateTimeId + "_mm" (5551) and DateTimeId + "_MM" (5557) are different
            // parameters. Addresses run hour, minute and second at 5549, 5551 and 5553, then year,
            // month and day at 5555, 5557 and 5559. Code that reads or sets the clock must build
            // the same six keys.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_HH", 5549, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_mm", 5551, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_ss", 5553, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_yyyy", 5555, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_MM", 5557, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DateTimeId + "_dd", 5559, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));

            // UserPinId at 5099 goes through ConvertToPin and ConvertFromPin, so the parameter
            // value is a string, not the raw integer in the registers.
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.UserPinId, 5099, 0, 32, ModbusConverters.ConvertToPin, ModbusConverters.ConvertFromPin));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DeviceLanguageId, 5127, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));

            // FiPipeOldId and FiPipeNewId both point at 5201 with the same integer converters, so
            // the two ids are bound to the same pair of registers.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FiPipeOldId, 5201, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.FiPipeNewId, 5201, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // In address order, SensorTypeId at 5203 is followed by ActiveAlarmsId at 5205, which
            // is added further down; the floats from 5207 to 5217 continue the run.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.SensorTypeId, 5203, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.QmaxId, 5207, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.QminId, 5209, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.VmaxId, 5211, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.VminId, 5213, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.TPId, 5215, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.TMId, 5217, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));

            // AdminPinId at 5199 sits directly before the 5201 run and uses the same PIN
            // converters as UserPinId.
            Mappings.Add(CreateHoldingRegisterParameterMapping<string>(ParameterIds.AdminPinId, 5199, 0, 32, ModbusConverters.ConvertToPin, ModbusConverters.ConvertFromPin));
            // ActiveAlarmsId is one 32-bit integer; any split into individual alarms happens in
            // the code that uses the parameter.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ActiveAlarmsId, 5205, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // The current loop has enable coil 1002 and alarm-enable coil 1003, with integer mode
            // at 5299 and alarm at 5301. Its floats sit at 5303, 5305 and 5307. UserAlarmValueId
            // (5307) is added before FlowFor4mAId (5303) and FlowFor20mAId (5305), so list
            // position does not follow the address.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.CurrentLoopEnabledId, 1002));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopModeId, 5299, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.CurrentLoopAlarmEnabledId, 1003));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopAlarmId, 5301, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.UserAlarmValueId, 5307, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.FlowFor4mAId, 5303, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.FlowFor20mAId, 5305, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.CurrentLoopEnabledId, 1002));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopModeId, 5299, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.CurrentLoopAlarmEnabledId, 1003));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopAlarmId, 5301, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.UserAlarmValueId, 5307, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.FlowFor4mAId, 5303, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.FlowFor20mAId, 5305, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // Coil 1004 enables the pulse output. Its integer mode, width and polarity sit at
            // 5309, 5311 and 5313, followed by the float volume per pulse at 5315.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.PulseOutputEnabledId, 1004));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseOutputModeId, 5309, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseWidthId, 5311, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseOutputPolarityId, 5313, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.LiquidVolumePerPulseId, 5315, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // PWM settings run from 5317 to 5327, mixing integer mode, polarity and fill with
            // float minimum flow, maximum flow and frequency. The converter pair alone decides
            // whether those bits are read as float or integer, so swapping a converter changes
            // what the value means.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmOutputModeId, 5317, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.PwmMinFlowId, 5319, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.PwmMaxFlowId, 5321, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.PwmFrequencyId, 5323, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmOutputPolarityId, 5325, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmFillId, 5327, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // The two binary outputs are interleaved by field, not grouped by output. Mode is
            // 5329/5331, param 5333/5335, delay 5337/5339 and polarity 5341/5343, so each field of
            // output 2 sits two above output 1's; for example, output 2's delay is 5337 + 2 =
            // 5339. Their enable coils are 1005 and 1006.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.BinaryOutput1EnabledId, 1005));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput1ModeId, 5329, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.BinaryOutput1ParamId, 5333, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput1DelayId, 5337, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput1PolarityId, 5341, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.BinaryOutput2EnabledId, 1006));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput2ModeId, 5331, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.BinaryOutput2ParamId, 5335, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput2DelayId, 5339, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BinaryOutput2PolarityId, 5343, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // The binary input uses coil 1007 and integers at 5359 and 5361; DelayId is mapped
            // alongside these input settings and is distinct from the two output delay ids.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.InputEnabledId, 1007));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.InputModeId, 5359, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DelayId, 5361, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // Coil 1008 enables the Modbus port, and its address, baud rate, mode and data format
            // are integers from 5449 to 5455.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.ModbusEnabledId, 1008));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ModbusAddressId, 5449, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.BaudRateId, 5451, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ModbusModeId, 5453, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DataFormatId, 5455, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // Filter settings come in mode/delay pairs, each delay two above its mode: LCD
            // 5399/5401, current loop 5403/5405, PWM 5407/5409 and Modbus 5411/5413.
            // PrefiltrationId at 5415 closes the run.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.LcdFilterModeId, 5399, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.LcdFilterDelayId, 5401, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopFilterModeId, 5403, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CurrentLoopFilterDelayId, 5405, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmFilterModeId, 5407, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmFilterDelayId, 5409, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ModbusFilterModeId, 5411, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ModbusFilterDelayId, 5413, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PrefiltrationId, 5415, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // Coil 1036 enables dosage. The counters at 5649 and 5651 are floats, flags and modes
            // from 5653 to 5657 are integers, and the five values from 5659 to 5667 are floats.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.DosageEnabledId, 1036));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.Counter1Id, 5649, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.Counter2Id, 5651, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DosageFlagsId, 5653, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DosageWorkModeId, 5655, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.DosageControlModeId, 5657, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.V1Id, 5659, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.V2Id, 5661, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.V3Id, 5663, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.DP1Id, 5665, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.DP2Id, 5667, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // The two archives interleave. On the coil side, 1009 enables events and 1010
            // measurements, while 1011 and 1012 switch continuous recording for each. On the
            // register side, 5499 holds active events, 5501 the measurement interval, 5503 the
            // event record count and 5505 the measurement record count. List order jumps between
            // the two archives, so find entries by address when editing.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.EventsArchiveEnabledId, 1009));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.ActiveEventsArchiveId, 5499, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.ContinuousRecordingOfEventsId, 1011));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.NumberOfEventsArchiveRecordsId, 5503, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.MeasurementsArchiveEnabledId, 1010));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.ContinuousRecordingOfMeasurementsId, 1012));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.MeasurementsArchiveIntervalId, 5501, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.NumberOfMeasurementsArchiveRecordsId, 5505, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // LoopCurrentTestId is the only entry read through ModbusConverters.ToSingleZero while
            // still being written through ModbusMappingConverters.ConvertFromSingle. Its reads and
            // writes therefore do not use one matched pair, unlike every other register entry.
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.LoopCurrentTestId, 5699, 0, 32, ModbusConverters.ToSingleZero, ModbusMappingConverters.ConvertFromSingle));
            // Test settings from 5701 to 5711 repeat the pulse and PWM fields (mode, width,
            // polarity, frequency, fill) under their own ids and addresses, so writing a test
            // value does not touch the configured ones from 5309 to 5325.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseOutputModeTestId, 5701, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseWidthTestId, 5703, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32) );
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PulseOutputPolarityTestId, 5705, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.PwmFrequencyTestId, 5707, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle) );
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmFillTestId, 5709, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32) );
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.PwmOutputPolarityTestId, 5711, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // The output and input states at 5713, 5715 and 5717 are integers, and FlowTestId at
            // 5719 is a float.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.Output1StateId, 5713, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.Output2StateId, 5715, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.InputStateId, 5717, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.FlowTestId, 5719, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle) );
            // Coil 1051 holds the command that starts the current-loop test, kept in the coil
            // table apart from the test registers; coil 1027 on the next line flags calibration in
            // progress.
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.StartCurrentLoopTestCommandId, 1051));
            Mappings.Add(CreateCoilParameterMapping(ParameterIds.CalibrationInProgressId, 1027));
            // The calibration block runs from 5599 to 5625. Status (5599) and zero time (5601) are
            // integers, and 5603 and 5605 are added before 5601, so the list is out of address
            // order.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CalibrationStatusId, 5599, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientElectPeriodicId, 5603, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientElectId, 5605, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CalibrationZeroTimeId, 5601, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            // The coefficients from 5617 to 5625 are floats and follow directly after the measured
            // loop values ending at 5615.
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientAId, 5617, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientPeriodicBId, 5619, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientBId, 5621, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientVId, 5623, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CalibrationCoefficientFlangeId, 5625, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            // Loop coefficients split by type. CalibrationCoefficientLoopPeriodicId,
            // CoefficientLoop4mAId and CoefficientLoop20mAId (5607 to 5611) are integers, while
            // CoefficientMeasuredLoop4mAId and CoefficientMeasuredLoop20mAId (5613, 5615) are
            // floats. The set and measured values for the same current point therefore use
            // different converters.
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CalibrationCoefficientLoopPeriodicId, 5607, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CoefficientLoop4mAId, 5609, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<int>(ParameterIds.CoefficientLoop20mAId, 5611, 0, 32, ModbusMappingConverters.ConvertToInt32, ModbusMappingConverters.ConvertFromInt32));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CoefficientMeasuredLoop4mAId, 5613, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
            Mappings.Add(CreateHoldingRegisterParameterMapping<float>(ParameterIds.CoefficientMeasuredLoop20mAId, 5615, 0, 32, ModbusMappingConverters.ConvertToSingle, ModbusMappingConverters.ConvertFromSingle));
        }

        /// <summary>
        /// Returns Mappings as it stands, without adding or filtering anything; if SetupBusMapping
        /// has not run, only what the base class put there comes back.
        /// </summary>
        public IList<ModbusParameterMappingBase> GetMappings()
        {
            return this.Mappings;
        }
    }
}
