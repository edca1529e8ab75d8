/*
 * Registers all device parameters on an offline parameter model in one extension method: identity
 * and version data, current loop, input, pulse output, PWM output, two binary outputs, four filter
 * settings, prefiltration and Modbus communication. Each call passes an id from ParameterIds, a
 * label, a default and a unit string. Numeric defaults are 0, text defaults are empty, switches
 * default to false, and enumerations start at the first entry of their ParametersEnumeration list.
 * Both binary-output groups also attach a reference rule that ties the output's parameter to its
 * mode.
 */
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;
using PemSpecific.Dtm;

namespace Brasatra.PemSpecific.Dtm
{
    public static class OfflineParameterModelExtensions
    {
        /// <summary>
        /// Only adds parameters and rules. What a repeated call does with ids that are already
        /// present is decided by the model, not here.
        /// </summary>
        public static void SetupPemParameters(this OfflineParameterModel model)
        {
            // QId and the seven identity entries after it pass a fifth argument false, which no
            // later parameter passes. QId takes its label through C(), like the unit strings do,
            // where the others use T().
            model.AddFloatParameter(ParameterIds.QId, ParameterIds.QId.C(), 0, "m3/h".C(), false);
            model.AddIntParameter(ParameterIds.SerialNumberId, ParameterIds.SerialNumberId.T(), 0, "".C(), false);
            // AddFloatParameter returns the new parameter, so Precision is set to 3 on it
            // directly. Of the floats, only the two version values get this here.
            model.AddFloatParameter(ParameterIds.HardwareVersionId, ParameterIds.HardwareVersionId.T(), 0, "".C(), false).Precision = 3;
            model.AddFloatParameter(ParameterIds.SoftwareVersionId, ParameterIds.SoftwareVersionId.T(), 0, "".C(), false).Precision = 3;
            model.AddIntParameter(ParameterIds.SoftwareRevisionId, ParameterIds.SoftwareRevisionId.T(), 0, "".C(), false);
            model.AddIntParameter(ParameterIds.FrontendHardwareVersionId, ParameterIds.FrontendHardwareVersionId.T(), 0, "".C(), false);
            // Frontend software version and CRC are strings with an empty default, unlike the
            // numeric versions above.
            model.AddStringParameter(ParameterIds.FrontendSoftwareVersionId, ParameterIds.FrontendSoftwareVersionId.T(), "", "".C(), false);
            model.AddStringParameter(ParameterIds.CrcId, ParameterIds.CrcId.T(), "", "".C(), false);

            // Each enum default is element 0 of its list, so every list must hold at least one
            // entry or the indexing throws.
            model.AddBoolParameter(ParameterIds.CurrentLoopEnabledId, ParameterIds.CurrentLoopEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.CurrentLoopModeId, ParameterIds.CurrentLoopModeId.T(), ParametersEnumeration.CurrentLoopModes, ParametersEnumeration.CurrentLoopModes[0], "".C());
            model.AddBoolParameter(ParameterIds.CurrentLoopAlarmEnabledId, ParameterIds.CurrentLoopAlarmEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.CurrentLoopAlarmId, ParameterIds.CurrentLoopAlarmId.T(), ParametersEnumeration.CurrentLoopAlarms, ParametersEnumeration.CurrentLoopAlarms[0], "".C());
            model.AddFloatParameter(ParameterIds.UserAlarmValueId, ParameterIds.UserAlarmValueId.T(), 0, "".C());

            // The flows for 4 mA and 20 mA use m3/h, as QId does.
            model.AddFloatParameter(ParameterIds.FlowFor4mAId, ParameterIds.FlowFor4mAId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.FlowFor20mAId, ParameterIds.FlowFor20mAId.T(), 0, "m3/h".C());

            // Input group: enable switch, mode, and a delay in seconds.
            model.AddBoolParameter(ParameterIds.InputEnabledId, ParameterIds.InputEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.InputModeId, ParameterIds.InputModeId.T(), ParametersEnumeration.InputModes, ParametersEnumeration.InputModes[0], "".C());
            model.AddIntParameter(ParameterIds.DelayId, ParameterIds.DelayId.T(), 0, "s".C());

            // Pulse width is in ms and the volume per pulse is in m3. Its polarity shares the
            // Polarity list with the PWM and both binary outputs.
            model.AddBoolParameter(ParameterIds.PulseOutputEnabledId, ParameterIds.PulseOutputEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.PulseOutputModeId, ParameterIds.PulseOutputModeId.T(), ParametersEnumeration.PulseOutputModes, ParametersEnumeration.PulseOutputModes[0], "".C());
            model.AddIntParameter(ParameterIds.PulseWidthId, ParameterIds.PulseWidthId.T(), 0, "ms".C());
            model.AddEnumParameter(ParameterIds.PulseOutputPolarityId, ParameterIds.PulseOutputPolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());
            model.AddFloatParameter(ParameterIds.LiquidVolumePerPulseId, ParameterIds.LiquidVolumePerPulseId.T(), 0, "m3".C());

            // PWM has no enable switch here. It has a mode, minimum and maximum flow in m3/h,
            // frequency in Hz, polarity, and a unitless integer fill.
            model.AddEnumParameter(ParameterIds.PwmOutputModeId, ParameterIds.PwmOutputModeId.T(), ParametersEnumeration.PwmOutputModes, ParametersEnumeration.PwmOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.PwmMinFlowId, ParameterIds.PwmMinFlowId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.PwmMaxFlowId, ParameterIds.PwmMaxFlowId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.PwmFrequencyId, ParameterIds.PwmFrequencyId.T(), 0, "Hz".C());
            model.AddEnumParameter(ParameterIds.PwmOutputPolarityId, ParameterIds.PwmOutputPolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());
            model.AddIntParameter(ParameterIds.PwmFillId, ParameterIds.PwmFillId.T(), 0, "".C());

            // Binary output 1 has enable, mode, a unitless float parameter, a delay in seconds and
            // a polarity.
            model.AddBoolParameter(ParameterIds.BinaryOutput1EnabledId, ParameterIds.BinaryOutput1EnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput1ModeId, ParameterIds.BinaryOutput1ModeId.T(), ParametersEnumeration.BinaryOutputModes, ParametersEnumeration.BinaryOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.BinaryOutput1ParamId, ParameterIds.BinaryOutput1ParamId.T(), 0, "".C());
            // Added after both ids it names exist. It links BinaryOutput1ParamId to
            // BinaryOutput1ModeId through ExtensionBase.UdpateBinaryParameter, with 17 and 3 as
            // given and null as the last argument.
            model.AddReferenceRule(
                        ParameterIds.BinaryOutput1ModeId,
                        17,
                        ParameterIds.BinaryOutput1ParamId,
                        3,
                        ExtensionBase.UdpateBinaryParameter,
                        null);
            model.AddIntParameter(ParameterIds.BinaryOutput1DelayId, ParameterIds.BinaryOutput1DelayId.T(), 0, "s".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput1PolarityId, ParameterIds.BinaryOutput1PolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());

            // Binary output 2 repeats output 1 field for field under its own ids.
            model.AddBoolParameter(ParameterIds.BinaryOutput2EnabledId, ParameterIds.BinaryOutput2EnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput2ModeId, ParameterIds.BinaryOutput2ModeId.T(), ParametersEnumeration.BinaryOutputModes, ParametersEnumeration.BinaryOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.BinaryOutput2ParamId, ParameterIds.BinaryOutput2ParamId.T(), 0, "".C());
            // Same arguments as output 1's rule, so changing 17, 3 or the callback for one output
            // does not change the other.
            model.AddReferenceRule(
                        ParameterIds.BinaryOutput2ModeId,
                        17,
                        ParameterIds.BinaryOutput2ParamId,
                        3,
                        ExtensionBase.UdpateBinaryParameter,
                        null);

            model.AddIntParameter(ParameterIds.BinaryOutput2DelayId, ParameterIds.BinaryOutput2DelayId.T(), 0, "s".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput2PolarityId, ParameterIds.BinaryOutput2PolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());

            // Four filter pairs follow, for LCD, current loop, PWM and Modbus. Each pair is a mode
            // from the shared FilterModes list and a delay in seconds.
            model.AddEnumParameter(ParameterIds.LcdFilterModeId, ParameterIds.LcdFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.LcdFilterDelayId, ParameterIds.LcdFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.CurrentLoopFilterModeId, ParameterIds.CurrentLoopFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.CurrentLoopFilterDelayId, ParameterIds.CurrentLoopFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.PwmFilterModeId, ParameterIds.PwmFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.PwmFilterDelayId, ParameterIds.PwmFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.ModbusFilterModeId, ParameterIds.ModbusFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.ModbusFilterDelayId, ParameterIds.ModbusFilterDelayId.T(), 0, "s".C());

            // Prefiltration is a single integer in seconds with no mode.
            model.AddIntParameter(ParameterIds.PrefiltrationId, ParameterIds.PrefiltrationId.T(), 0, "s".C());

            // Modbus settings are the address as an integer defaulting to 0, then baud rate, mode
            // and data format from their lists, and the enable switch last.
            model.AddIntParameter(ParameterIds.ModbusAddressId, ParameterIds.ModbusAddressId.T(), 0, "".C());
            model.AddEnumParameter(ParameterIds.BaudRateId, ParameterIds.BaudRateId.T(), ParametersEnumeration.ModbusBaudRates, ParametersEnumeration.ModbusBaudRates[0], "".C());
            model.AddEnumParameter(ParameterIds.ModbusModeId, ParameterIds.ModbusModeId.T(), ParametersEnumeration.ModbusModes, ParametersEnumeration.ModbusModes[0], "".C());
            model.AddEnumParameter(ParameterIds.DataFormatId, ParameterIds.DataFormatId.T(), ParametersEnumeration.ModbusDataFormats, ParametersEnumeration.ModbusDataFormats[0], "".C());
            model.AddBoolParameter(ParameterIds.ModbusEnabledId, ParameterIds.ModbusEnabledId.T(), false, "".C());
        }
    }
}
