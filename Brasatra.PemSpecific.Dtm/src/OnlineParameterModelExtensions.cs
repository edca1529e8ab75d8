/*
 * Registers the device's parameters and the reference rules that tie them together on an
 * OnlineParameterModel. SetupPemParameters adds the shared set, and each of the two model-specific
 * methods adds the empty-pipe threshold and basis with its own bounds. Reference rules link a
 * source parameter to a target parameter through callbacks from ExtensionBase. Unit selectors feed
 * the displayed unit of measured values, the date-time value and its six parts update one another,
 * and two flag words each fan out into eight boolean bit parameters. Throughout, each parameter is
 * added before any rule that names it.
 */
using System;
using Brasatra.PemSpecific.Dtm.Flags;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;
using PemSpecific.Dtm;
using static PemSpecific.Dtm.ExtensionBase;

namespace Brasatra.PemSpecific.Dtm
{
    /// <summary>
    /// Stateless holder of extension methods; every call adds parameters and rules to the model it
    /// receives and keeps nothing itself.
    /// </summary>
    public static class OnlineParameterModelExtensions
    {
        /// <summary>
        /// Setups the PEM specifics.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupPemParameters(this OnlineParameterModel model)
        {
            // The default "---" is exactly three characters, so it fits the MaximumLength of 3 set
            // next. The returned parameter object is kept because it is passed as the arg of the
            // UpdateUnit rules for flow, totalizer and detection values below.
            var userUnit = model.AddStringParameter(ParameterIds.UserUnitId, ParameterIds.UserUnitId.T(), "---", "".C());
            userUnit.MaximumLength = 3;
            // The default "m3/---" is "m3/" followed by the user unit's default. Unlike most
            // parameters here, all five trailing flags are false.
            var userUnitCoefficientUnit = model.AddStringParameter(
                ParameterIds.UserUnitCoefficientUnitId,
                ParameterIds.UserUnitCoefficientUnitId.T(),
                "m3/---",
                "".C(),
                false, false, false, false, false);
            model.AddFloatParameter(ParameterIds.UserUnitCoefficientId, ParameterIds.UserUnitCoefficientId.T(), 0, "".C());
            // Links UserUnitId to the coefficient-unit parameter through
            // UpdateUserCoefficientUnit. The arg passed here is the UserUnitId string, not a
            // parameter object.
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.UserUnitCoefficientUnitId, BaseValueType.String, UpdateUserCoefficientUnit, arg: ParameterIds.UserUnitId);
            // Chains on from the rule above, so a change to UserUnitId can reach
            // UserUnitCoefficientUnitId and then UserUnitCoefficientId. Here the arg is the
            // coefficient-unit parameter object, so UpdateUnit receives different kinds of arg
            // depending on the rule.
            model.AddReferenceRule(ParameterIds.UserUnitCoefficientUnitId, BaseValueType.String, ParameterIds.UserUnitCoefficientId, BaseValueType.Float, UpdateUnit, arg: userUnitCoefficientUnit);

            // Every enum parameter in this method takes element [0] of its entry list as the
            // initial value, so each list must hold at least one entry or the indexer throws.
            model.AddEnumParameter(ParameterIds.TotalizersUnitId, ParameterIds.TotalizersUnitId.T(), UnitsEnumeration.TotalizerUnitEntries, UnitsEnumeration.TotalizerUnitEntries[0], "".C());
            model.AddEnumParameter(ParameterIds.FlowUnitId, ParameterIds.FlowUnitId.T(), UnitsEnumeration.FlowUnitEntries, UnitsEnumeration.FlowUnitEntries[0], "".C());
            model.AddEnumParameter(ParameterIds.FlowSpeedUnitId, ParameterIds.FlowSpeedUnitId.T(), UnitsEnumeration.FlowSpeedUnitEntries, UnitsEnumeration.FlowSpeedUnitEntries[0], "".C());

            // Q gets two rules. The FlowUnitId rule passes userUnit to UpdateUnit, and a second
            // rule from UserUnitId uses UpdateFlowUnitOnStart. ZeroDetectionValueId and
            // LowLevelValueId repeat this pair, so a new flow-valued parameter needs both rules to
            // follow the same units.
            model.AddFloatParameter(ParameterIds.QId, ParameterIds.QId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.FlowUnitId, BaseValueType.String, ParameterIds.QId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.QId, BaseValueType.Float, UpdateFlowUnitOnStart);

            // InfoFlagsId is added as a long. It is the source of the eight device-status bit
            // rules in the loop further down.
            model.AddLongParameter(ParameterIds.InfoFlagsId, ParameterIds.InfoFlagsId.T(), 0, "".C(), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.SId, ParameterIds.SId.T(), 0, "".C(), false, true, false, true, true);
            // The six totalizer values S, SPlus, SMinus, US, USPlus and USMinus each get this same
            // pair of rules: TotalizersUnitId through UpdateUnit with userUnit, and UserUnitId
            // through UpdateTotalizersUnitOnStart.
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.SId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.SId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            model.AddFloatParameter(ParameterIds.SPlusId, ParameterIds.SPlusId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.SPlusId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.SPlusId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            model.AddFloatParameter(ParameterIds.SMinusId, ParameterIds.SMinusId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.SMinusId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.SMinusId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            model.AddFloatParameter(ParameterIds.USId, ParameterIds.USId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.USId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.USId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            model.AddFloatParameter(ParameterIds.USPlusId, ParameterIds.USPlusId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.USPlusId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.USPlusId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            model.AddFloatParameter(ParameterIds.USMinusId, ParameterIds.USMinusId.T(), 0, "".C(), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.TotalizersUnitId, BaseValueType.String, ParameterIds.USMinusId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.USMinusId, BaseValueType.Float, UpdateTotalizersUnitOnStart);

            // V follows only FlowSpeedUnitId and has no rule from UserUnitId.
            model.AddFloatParameter(ParameterIds.VId, ParameterIds.VId.T(), 0, "".C(), false, true, false, true, true);
            // Here UpdateUnit's arg is the FlowSpeedUnitId string rather than the userUnit
            // parameter used for flow and totalizer values.
            model.AddReferenceRule(ParameterIds.FlowSpeedUnitId, BaseValueType.String, ParameterIds.VId, BaseValueType.Float, UpdateUnit, arg: ParameterIds.FlowSpeedUnitId);


            model.AddIntParameter(ParameterIds.BinaryInputStateId, ParameterIds.BinaryInputStateId.T(), 0, "".C(), false, true, false, true, true);
            model.AddIntParameter(ParameterIds.BinaryOutputStateId, ParameterIds.BinaryOutputStateId.T(), 0, "".C(), false, true, false, true, true);
            // Among the live readings, only the loop current carries a fixed unit, "mA".
            model.AddFloatParameter(ParameterIds.CurrentLoopValueId, ParameterIds.CurrentLoopValueId.T(), 0, "mA".C(), false, true, false, true, true);


            model.AddEnumParameter(ParameterIds.FilterModeForQId, ParameterIds.FilterModeForQId.T(), ParametersEnumeration.FilterModeForQEntries, ParametersEnumeration.FilterModeForQEntries[0], "".C(), false, true, false, true, true);
            model.AddLongParameter(ParameterIds.FilterConstatTimeId, ParameterIds.FilterConstatTimeId.T(), 0, "".C(), false, true, false, true, true);

            // Both work-time values are stored as strings with an empty default, not as numbers.
            model.AddStringParameter(ParameterIds.DeviceWorkTimeId, ParameterIds.DeviceWorkTimeId.T(), "", "".C(), false, true, false, true, true);
            model.AddStringParameter(ParameterIds.UserDeviceWorkTimeId, ParameterIds.UserDeviceWorkTimeId.T(), "", "".C(), false, true, false, true, true);

            //Device status bits for Section 0
            for (var byteNo = 0; byteNo < 1; ++byteNo)
            {
                for (var bitNo = 0; bitNo < 8; ++bitNo)
                {
                    // For example, byteNo 0 and bitNo 5 give "Fld_dev_stat0_5".
                    var paramName = string.Format("Fld_dev_stat{0}_{1}", byteNo, bitNo);
                    // The generated name is also used as the text key. Unlike the measured values,
                    // these flags are false except the last.
                    model.AddBoolParameter(paramName, paramName.T(), false, string.Empty.C(), false, false, false, false, true);
                    // The arg is the absolute bit index byteNo * 8 + bitNo. For byte 0, bit 5 this
                    // is 5, and with a second byte, bit 2 would give 10. The rule declares
                    // InfoFlagsId as String even though it was added as a long. The dosage bits
                    // below use the same UpdateStatusBits callback.
                    model.AddReferenceRule(ParameterIds.InfoFlagsId, BaseValueType.String, paramName, BaseValueType.String, UpdateStatusBits, arg: byteNo * 8 + bitNo);
                }
            }

            // Device identity values use the same flag pattern as the live readings, except that
            // the last flag is false.
            model.AddIntParameter(ParameterIds.SerialNumberId, ParameterIds.SerialNumberId.T(), 0, "".C(), false, true, false, true, false);
            // Precision is set on the float parameter returned by AddFloatParameter. The software
            // version below does the same.
            model.AddFloatParameter(ParameterIds.HardwareVersionId, ParameterIds.HardwareVersionId.T(), 0, "".C(), false, true, false, true, false).Precision = 3;
            model.AddFloatParameter(ParameterIds.SoftwareVersionId, ParameterIds.SoftwareVersionId.T(), 0, "".C(), false, true, false, true, false).Precision = 3;
            model.AddIntParameter(ParameterIds.SoftwareRevisionId, ParameterIds.SoftwareRevisionId.T(), 0, "".C(), false, true, false, true, false);
            model.AddIntParameter(ParameterIds.FrontendHardwareVersionId, ParameterIds.FrontendHardwareVersionId.T(), 0, "".C(), false, true, false, true, false);
            model.AddStringParameter(ParameterIds.FrontendSoftwareVersionId, ParameterIds.FrontendSoftwareVersionId.T(), "", "".C(), false, true, false, true, false);
            model.AddStringParameter(ParameterIds.CrcId, ParameterIds.CrcId.T(), "", "".C(), false, true, false, true, false);

            // Zero detection and low-flow detection each pair an enable flag with a threshold. The
            // threshold gets the same two unit rules as Q, so it follows FlowUnitId and
            // UserUnitId.
            model.AddBoolParameter(ParameterIds.ZeroDetectionEnabledId, ParameterIds.ZeroDetectionEnabledId.T(), false, "".C());
            model.AddFloatParameter(ParameterIds.ZeroDetectionValueId, ParameterIds.ZeroDetectionValueId.T(), 0, "".C());
            model.AddReferenceRule(ParameterIds.FlowUnitId, BaseValueType.String, ParameterIds.ZeroDetectionValueId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.ZeroDetectionValueId, BaseValueType.Float, UpdateFlowUnitOnStart);

            model.AddBoolParameter(ParameterIds.LowFlowDetectionEnabledId, ParameterIds.LowFlowDetectionEnabledId.T(), false, "".C());
            model.AddFloatParameter(ParameterIds.LowLevelValueId, ParameterIds.LowLevelValueId.T(), 0, "".C());
            model.AddReferenceRule(ParameterIds.FlowUnitId, BaseValueType.String, ParameterIds.LowLevelValueId, BaseValueType.Float, UpdateUnit, arg: userUnit);
            model.AddReferenceRule(ParameterIds.UserUnitId, BaseValueType.String, ParameterIds.LowLevelValueId, BaseValueType.Float, UpdateFlowUnitOnStart);

            model.AddBoolParameter(ParameterIds.EmptyPipeDetectionEnabledId, ParameterIds.EmptyPipeDetectionEnabledId.T(), false, "".C());
            // The empty-pipe value is an integer carrying the ohm unit.
            model.AddIntParameter(ParameterIds.EmptyPipeDetectionValueId, ParameterIds.EmptyPipeDetectionValueId.T(), 0, "Ω".C());

            // The in-progress parameters have all five flags true. Their matching state parameters
            // use the live-reading pattern instead.
            model.AddBoolParameter(ParameterIds.QuickEmptyPipeInProgressId, ParameterIds.QuickEmptyPipeInProgressId.T(), false, "".C(), true, true, true, true, true);
            model.AddBoolParameter(ParameterIds.QuickEmptyPipeStateId, ParameterIds.QuickEmptyPipeStateId.T(), false, "".C(), false, true, false, true, true);

            model.AddBoolParameter(ParameterIds.AggressiveMeasuringInProgressId, ParameterIds.AggressiveMeasuringInProgressId.T(), false, "".C(), true, true, true, true, true);
            model.AddBoolParameter(ParameterIds.AggressiveMeasuringStateId, ParameterIds.AggressiveMeasuringStateId.T(), false, "".C(), false, true, false, true, true);

            // The three display formats share one entry list, so changing DisplayFormatEntries
            // changes the choices for totalizers, flow and flow speed together.
            model.AddEnumParameter(ParameterIds.TotalizersDisplayFormatId, ParameterIds.TotalizersDisplayFormatId.T(), ParametersEnumeration.DisplayFormatEntries, ParametersEnumeration.DisplayFormatEntries[0], "".C());
            model.AddEnumParameter(ParameterIds.FlowDisplayFormatId, ParameterIds.FlowDisplayFormatId.T(), ParametersEnumeration.DisplayFormatEntries, ParametersEnumeration.DisplayFormatEntries[0], "".C());
            model.AddEnumParameter(ParameterIds.FlowSpeedDisplayFormatId, ParameterIds.FlowSpeedDisplayFormatId.T(), ParametersEnumeration.DisplayFormatEntries, ParametersEnumeration.DisplayFormatEntries[0], "".C());
            model.AddEnumParameter(ParameterIds.DeviceLanguageId, ParameterIds.DeviceLanguageId.T(), ParametersEnumeration.DeviceLanguage, ParametersEnumeration.DeviceLanguage[0], "".C());
            model.AddEnumParameter(ParameterIds.MainScreenId, ParameterIds.MainScreenId.T(), ParametersEnumeration.MainScreens, ParametersEnumeration.MainScreens[0], "".C());
            model.AddIntParameter(ParameterIds.SwitchScreensIntervalId, ParameterIds.SwitchScreensIntervalId.T(), 0, "s".C());

            // The PIN must be exactly four characters, because MinimumLength and MaximumLength are
            // both 4. The four-character default "****" meets that bound. The admin PIN below uses
            // the same limits.
            var userPin = model.AddStringParameter(ParameterIds.UserPinId, ParameterIds.UserPinId.T(), "****", "".C());
            userPin.MinimumLength = 4;
            userPin.MaximumLength = 4;

            // DateTime.Now is read once, at setup time, as the initial value. Only the first flag
            // is true.
            model.AddDateTimeParameter(ParameterIds.DateTimeId, ParameterIds.DateTimeId.T(), DateTime.Now, "".C(), true, false, false, false, false);
            // Six integer parts are derived by appending a suffix to DateTimeId, and all six share
            // DateTimeId's text key. "_MM" and "_mm" differ only in letter case, so these ids must
            // keep their exact casing to stay distinct.
            model.AddIntParameter(ParameterIds.DateTimeId + "_HH", ParameterIds.DateTimeId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.DateTimeId + "_mm", ParameterIds.DateTimeId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.DateTimeId + "_ss", ParameterIds.DateTimeId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.DateTimeId + "_yyyy", ParameterIds.DateTimeId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.DateTimeId + "_MM", ParameterIds.DateTimeId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.DateTimeId + "_dd", ParameterIds.DateTimeId.T(), 0, "".C());

            // Each of the six parts drives the combined DateTimeId through UdpateDateTime.
            model.AddReferenceRule(ParameterIds.DateTimeId + "_HH", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);
            model.AddReferenceRule(ParameterIds.DateTimeId + "_mm", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);
            model.AddReferenceRule(ParameterIds.DateTimeId + "_ss", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);
            model.AddReferenceRule(ParameterIds.DateTimeId + "_yyyy", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);
            model.AddReferenceRule(ParameterIds.DateTimeId + "_MM", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);
            model.AddReferenceRule(ParameterIds.DateTimeId + "_dd", BaseValueType.String, ParameterIds.DateTimeId, BaseValueType.String, UdpateDateTime);


            // The reverse direction: DateTimeId drives each part through UdpateDateTimeParticles.
            // With the rules above, the combined value and its parts are linked both ways.
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_HH", BaseValueType.String, UdpateDateTimeParticles);
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_mm", BaseValueType.String, UdpateDateTimeParticles);
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_ss", BaseValueType.String, UdpateDateTimeParticles);
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_yyyy", BaseValueType.String, UdpateDateTimeParticles);
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_MM", BaseValueType.String, UdpateDateTimeParticles);
            model.AddReferenceRule(ParameterIds.DateTimeId, BaseValueType.String, ParameterIds.DateTimeId + "_dd", BaseValueType.String, UdpateDateTimeParticles);

            // The old and new pipe-size parameters share the text key "FiPipe" but draw on
            // different entry lists.
            model.AddEnumParameter(ParameterIds.FiPipeOldId, "FiPipe".T(), ParametersEnumeration.FiPipeEntriesOld, ParametersEnumeration.FiPipeEntriesOld[0], "".C());
            model.AddEnumParameter(ParameterIds.FiPipeNewId, "FiPipe".T(), ParametersEnumeration.FiPipeEntriesNew, ParametersEnumeration.FiPipeEntriesNew[0], "".C());

            model.AddEnumParameter(ParameterIds.SensorTypeId, ParameterIds.SensorTypeId.T(), ParametersEnumeration.SensorTypes, ParametersEnumeration.SensorTypes[0], "".C());

            // These limits and totals carry fixed unit strings and have no reference rules, so
            // they do not follow the unit selectors.
            model.AddFloatParameter(ParameterIds.QmaxId, ParameterIds.QmaxId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.QminId, ParameterIds.QminId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.VmaxId, ParameterIds.VmaxId.T(), 0, "m/s".C());
            model.AddFloatParameter(ParameterIds.VminId, ParameterIds.VminId.T(), 0, "m/s".C());
            model.AddFloatParameter(ParameterIds.TPId, ParameterIds.TPId.T(), 0, "m3".C());
            model.AddFloatParameter(ParameterIds.TMId, ParameterIds.TMId.T(), 0, "m3".C());
            var adminPin = model.AddStringParameter(ParameterIds.AdminPinId, ParameterIds.AdminPinId.T(), "****", "".C());
            adminPin.MinimumLength = 4;
            adminPin.MaximumLength = 4;
            // ActiveAlarmsId is a plain integer with no bit fan-out.
            model.AddIntParameter(ParameterIds.ActiveAlarmsId, ParameterIds.ActiveAlarmsId.T(), 0, "".C());

            // The current-loop settings combine an enable flag, a mode, and an alarm enable with
            // its alarm choice and user value.
            model.AddBoolParameter(ParameterIds.CurrentLoopEnabledId, ParameterIds.CurrentLoopEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.CurrentLoopModeId, ParameterIds.CurrentLoopModeId.T(), ParametersEnumeration.CurrentLoopModes, ParametersEnumeration.CurrentLoopModes[0], "".C());
            model.AddBoolParameter(ParameterIds.CurrentLoopAlarmEnabledId, ParameterIds.CurrentLoopAlarmEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.CurrentLoopAlarmId, ParameterIds.CurrentLoopAlarmId.T(), ParametersEnumeration.CurrentLoopAlarms, ParametersEnumeration.CurrentLoopAlarms[0], "".C());
            model.AddFloatParameter(ParameterIds.UserAlarmValueId, ParameterIds.UserAlarmValueId.T(), 0, "".C());

            // The flow values mapped to 4 mA and 20 mA are fixed to m3/h and have no unit rules.
            model.AddFloatParameter(ParameterIds.FlowFor4mAId, ParameterIds.FlowFor4mAId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.FlowFor20mAId, ParameterIds.FlowFor20mAId.T(), 0, "m3/h".C());

            model.AddBoolParameter(ParameterIds.InputEnabledId, ParameterIds.InputEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.InputModeId, ParameterIds.InputModeId.T(), ParametersEnumeration.InputModes, ParametersEnumeration.InputModes[0], "".C());
            model.AddIntParameter(ParameterIds.DelayId, ParameterIds.DelayId.T(), 0, "s".C());

            // The pulse output settings are its enable flag, mode, width in ms, polarity and
            // volume per pulse in m3.
            model.AddBoolParameter(ParameterIds.PulseOutputEnabledId, ParameterIds.PulseOutputEnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.PulseOutputModeId, ParameterIds.PulseOutputModeId.T(), ParametersEnumeration.PulseOutputModes, ParametersEnumeration.PulseOutputModes[0], "".C());
            model.AddIntParameter(ParameterIds.PulseWidthId, ParameterIds.PulseWidthId.T(), 0, "ms".C());
            model.AddEnumParameter(ParameterIds.PulseOutputPolarityId, ParameterIds.PulseOutputPolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());
            model.AddFloatParameter(ParameterIds.LiquidVolumePerPulseId, ParameterIds.LiquidVolumePerPulseId.T(), 0, "m3".C());

            // The PWM output takes a min and max flow in m3/h, a frequency in Hz, a polarity and
            // an integer fill. Like the pulse output, its polarity uses the shared Polarity list.
            model.AddEnumParameter(ParameterIds.PwmOutputModeId, ParameterIds.PwmOutputModeId.T(), ParametersEnumeration.PwmOutputModes, ParametersEnumeration.PwmOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.PwmMinFlowId, ParameterIds.PwmMinFlowId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.PwmMaxFlowId, ParameterIds.PwmMaxFlowId.T(), 0, "m3/h".C());
            model.AddFloatParameter(ParameterIds.PwmFrequencyId, ParameterIds.PwmFrequencyId.T(), 0, "Hz".C());
            model.AddEnumParameter(ParameterIds.PwmOutputPolarityId, ParameterIds.PwmOutputPolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());
            model.AddIntParameter(ParameterIds.PwmFillId, ParameterIds.PwmFillId.T(), 0, "".C());

            // Binary outputs 1 and 2 are registered with the same five-parameter shape and share
            // the BinaryOutputModes and Polarity lists.
            model.AddBoolParameter(ParameterIds.BinaryOutput1EnabledId, ParameterIds.BinaryOutput1EnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput1ModeId, ParameterIds.BinaryOutput1ModeId.T(), ParametersEnumeration.BinaryOutputModes, ParametersEnumeration.BinaryOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.BinaryOutput1ParamId, ParameterIds.BinaryOutput1ParamId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.BinaryOutput1DelayId, ParameterIds.BinaryOutput1DelayId.T(), 0, "s".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput1PolarityId, ParameterIds.BinaryOutput1PolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());

            model.AddBoolParameter(ParameterIds.BinaryOutput2EnabledId, ParameterIds.BinaryOutput2EnabledId.T(), false, "".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput2ModeId, ParameterIds.BinaryOutput2ModeId.T(), ParametersEnumeration.BinaryOutputModes, ParametersEnumeration.BinaryOutputModes[0], "".C());
            model.AddFloatParameter(ParameterIds.BinaryOutput2ParamId, ParameterIds.BinaryOutput2ParamId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.BinaryOutput2DelayId, ParameterIds.BinaryOutput2DelayId.T(), 0, "s".C());
            model.AddEnumParameter(ParameterIds.BinaryOutput2PolarityId, ParameterIds.BinaryOutput2PolarityId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());

            // The LCD, current-loop, PWM and Modbus filters each pair a mode from the shared
            // FilterModes list with a delay in seconds.
            model.AddEnumParameter(ParameterIds.LcdFilterModeId, ParameterIds.LcdFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.LcdFilterDelayId, ParameterIds.LcdFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.CurrentLoopFilterModeId, ParameterIds.CurrentLoopFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.CurrentLoopFilterDelayId, ParameterIds.CurrentLoopFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.PwmFilterModeId, ParameterIds.PwmFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.PwmFilterDelayId, ParameterIds.PwmFilterDelayId.T(), 0, "s".C());

            model.AddEnumParameter(ParameterIds.ModbusFilterModeId, ParameterIds.ModbusFilterModeId.T(), ParametersEnumeration.FilterModes, ParametersEnumeration.FilterModes[0], "".C());
            model.AddIntParameter(ParameterIds.ModbusFilterDelayId, ParameterIds.ModbusFilterDelayId.T(), 0, "s".C());

            model.AddIntParameter(ParameterIds.PrefiltrationId, ParameterIds.PrefiltrationId.T(), 0, "s".C());

            // Dosage is switched on by an enable flag. Counter1Id and Counter2Id are live readings
            // in m3.
            model.AddBoolParameter(ParameterIds.DosageEnabledId, ParameterIds.DosageEnabledId.T(), false, "".C());
            model.AddFloatParameter(ParameterIds.Counter1Id, ParameterIds.Counter1Id.T(), 0, "m3".C(), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.Counter2Id, ParameterIds.Counter2Id.T(), 0, "m3".C(), false, true, false, true, true);

            // DosageFlagsId is a long with all five flags true. It is the source of the eight
            // dosage bit rules in the loop below.
            model.AddLongParameter(ParameterIds.DosageFlagsId, ParameterIds.DosageFlagsId.T(), 0, "s".C(), true, true, true, true, true);
            // This loop adds one boolean per bit 0 to 7 of the dosage flag word.
            for (var bitNo = 0; bitNo < 8; ++bitNo)
            {
                // For example, bitNo 3 gives the name DosageFlagsId followed by "_3".
                var paramName = $@"{ParameterIds.DosageFlagsId}_{bitNo}";
                // The description is the name of the DosageStatusFlags member whose value is
                // exactly 1 << bitNo. For bitNo 3 that value is 8. Enum.GetName returns null when
                // no member has that value.
                var paramDesc = Enum.GetName(typeof(DosageStatusFlags), (1 << bitNo));
                model.AddBoolParameter(paramName, paramDesc.T(), false, string.Empty.C(), false, false, false, false, true);
                // Unlike the device-status loop, the arg here is just bitNo, from 0 to 7.
                model.AddReferenceRule(ParameterIds.DosageFlagsId, BaseValueType.String, paramName, BaseValueType.String, UpdateStatusBits, arg: bitNo);
            }

            // The dosage work mode and control mode take their first entries as defaults. V1Id,
            // V2Id, V3Id, DP1Id and DP2Id are volumes in m3.
            model.AddEnumParameter(ParameterIds.DosageWorkModeId, ParameterIds.DosageWorkModeId.T(), ParametersEnumeration.DosageWorkModes, ParametersEnumeration.DosageWorkModes[0], "".C());
            model.AddEnumParameter(ParameterIds.DosageControlModeId, ParameterIds.DosageControlModeId.T(), ParametersEnumeration.DosageControlModes, ParametersEnumeration.DosageControlModes[0], "".C());
            model.AddFloatParameter(ParameterIds.V1Id, ParameterIds.V1Id.T(), 0, "m3".C());
            model.AddFloatParameter(ParameterIds.V2Id, ParameterIds.V2Id.T(), 0, "m3".C());
            model.AddFloatParameter(ParameterIds.V3Id, ParameterIds.V3Id.T(), 0, "m3".C());
            model.AddFloatParameter(ParameterIds.DP1Id, ParameterIds.DP1Id.T(), 0, "m3".C());
            model.AddFloatParameter(ParameterIds.DP2Id, ParameterIds.DP2Id.T(), 0, "m3".C());

            // The events archive has an enable flag, an active-archive integer, a
            // continuous-recording flag and a record count that uses the live-reading flags.
            model.AddBoolParameter(ParameterIds.EventsArchiveEnabledId, ParameterIds.EventsArchiveEnabledId.T(), false, "".C());
            model.AddIntParameter(ParameterIds.ActiveEventsArchiveId, ParameterIds.ActiveEventsArchiveId.T(), 0, "".C());
            model.AddBoolParameter(ParameterIds.ContinuousRecordingOfEventsId, ParameterIds.ContinuousRecordingOfEventsId.T(), false, "".C());
            model.AddIntParameter(ParameterIds.NumberOfEventsArchiveRecordsId, ParameterIds.NumberOfEventsArchiveRecordsId.T(), 0, "".C(), false, true, false, true, true);

            // The measurements archive mirrors the events archive and adds a recording interval in
            // minutes.
            model.AddBoolParameter(ParameterIds.MeasurementsArchiveEnabledId, ParameterIds.MeasurementsArchiveEnabledId.T(), false, "".C());
            model.AddBoolParameter(ParameterIds.ContinuousRecordingOfMeasurementsId, ParameterIds.ContinuousRecordingOfMeasurementsId.T(), false, "".C());
            model.AddIntParameter(ParameterIds.MeasurementsArchiveIntervalId, ParameterIds.MeasurementsArchiveIntervalId.T(), 0, "min".C());
            model.AddIntParameter(ParameterIds.NumberOfMeasurementsArchiveRecordsId, ParameterIds.NumberOfMeasurementsArchiveRecordsId.T(), 0, "".C(), false, true, false, true, true);

            // These test parameters mirror the pulse, PWM and loop settings with separate ids.
            // They reuse the PulseOutputModes and Polarity lists, so test choices match the normal
            // ones.
            model.AddFloatParameter(ParameterIds.LoopCurrentTestId, ParameterIds.LoopCurrentTestId.T(), 0, "mA".C());
            model.AddEnumParameter(ParameterIds.PulseOutputModeTestId, ParameterIds.PulseOutputModeTestId.T(), ParametersEnumeration.PulseOutputModes, ParametersEnumeration.PulseOutputModes[0], "".C());
            model.AddIntParameter(ParameterIds.PulseWidthTestId, ParameterIds.PulseWidthTestId.T(), 0, "ms".C());
            model.AddEnumParameter(ParameterIds.PulseOutputPolarityTestId, ParameterIds.PulseOutputPolarityTestId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());
            model.AddFloatParameter(ParameterIds.PwmFrequencyTestId, ParameterIds.PwmFrequencyTestId.T(), 0, "Hz".C());

            // PWM fill for testing is given in percent and uses the identity flag pattern. The
            // normal PwmFillId has no unit.
            model.AddIntParameter(ParameterIds.PwmFillTestId, ParameterIds.PwmFillTestId.T(), 0, "%".C(), false, true, false, true, false);
            model.AddEnumParameter(ParameterIds.PwmOutputPolarityTestId, ParameterIds.PwmOutputPolarityTestId.T(), ParametersEnumeration.Polarity, ParametersEnumeration.Polarity[0], "".C());

            // Both output states and the input state use the BinaryStates list. Only the input
            // state uses the identity flag pattern.
            model.AddEnumParameter(ParameterIds.Output1StateId, ParameterIds.Output1StateId.T(), ParametersEnumeration.BinaryStates, ParametersEnumeration.BinaryStates[0], "".C());
            model.AddEnumParameter(ParameterIds.Output2StateId, ParameterIds.Output2StateId.T(), ParametersEnumeration.BinaryStates, ParametersEnumeration.BinaryStates[0], "".C());
            model.AddEnumParameter(ParameterIds.InputStateId, ParameterIds.InputStateId.T(), ParametersEnumeration.BinaryStates, ParametersEnumeration.BinaryStates[0], "".C(), false, true, false, true, false);
            model.AddFloatParameter(ParameterIds.FlowTestId, ParameterIds.FlowTestId.T(), 0, "".C());

            model.AddBoolParameter(ParameterIds.StartCurrentLoopTestCommandId, ParameterIds.EventsArchiveEnabledId.T(), false, "".C(), false, true, false, true, true);
            // The calibration progress and status values use the live-reading flags.
            model.AddBoolParameter(ParameterIds.CalibrationInProgressId, ParameterIds.CalibrationInProgressId.T(), false, "".C(), false, true, false, true, true);
            model.AddEnumParameter(ParameterIds.CalibrationStatusId, ParameterIds.CalibrationStatusId.T(), ParametersEnumeration.CalibrationStatuses, ParametersEnumeration.CalibrationStatuses[0], "".C(), false, true, false, true, true);

            // The electrical coefficients are read-style floats. The zero time, A, B, V and flange
            // coefficients are plain settable values with the units shown.
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientElectPeriodicId, ParameterIds.CalibrationCoefficientElectPeriodicId.T(), 0, "".C(), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientElectId, ParameterIds.CalibrationCoefficientElectId.T(), 0, "".C(), false, true, false, true, true);
            model.AddIntParameter(ParameterIds.CalibrationZeroTimeId, ParameterIds.CalibrationZeroTimeId.T(), 0, "min".C());
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientAId, ParameterIds.CalibrationCoefficientAId.T(), 0, "".C());
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientPeriodicBId, ParameterIds.CalibrationCoefficientPeriodicBId.T(), 0, "m/s".C());
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientBId, ParameterIds.CalibrationCoefficientBId.T(), 0, "m/s".C());
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientVId, ParameterIds.CalibrationCoefficientVId.T(), 0, "m/s".C());
            model.AddFloatParameter(ParameterIds.CalibrationCoefficientFlangeId, ParameterIds.CalibrationCoefficientFlangeId.T(), 0, "%".C());

            // The loop coefficients for 4 mA and 20 mA are stored as integers. Their measured
            // counterparts just below are floats in mA.
            model.AddIntParameter(ParameterIds.CalibrationCoefficientLoopPeriodicId, ParameterIds.CalibrationCoefficientLoopPeriodicId.T(), 0, "".C());

            model.AddIntParameter(ParameterIds.CoefficientLoop4mAId, ParameterIds.CoefficientLoop4mAId.T(), 0, "".C());
            model.AddIntParameter(ParameterIds.CoefficientLoop20mAId, ParameterIds.CoefficientLoop20mAId.T(), 0, "".C());

            model.AddFloatParameter(ParameterIds.CoefficientMeasuredLoop4mAId, ParameterIds.CoefficientMeasuredLoop4mAId.T(), 0, "mA".C());
            model.AddFloatParameter(ParameterIds.CoefficientMeasuredLoop20mAId, ParameterIds.CoefficientMeasuredLoop20mAId.T(), 0, "mA".C());

            // The Modbus group covers the address, baud rate, mode, data format and an enable
            // flag. Each enum defaults to the first entry of its list.
            model.AddIntParameter(ParameterIds.ModbusAddressId, ParameterIds.ModbusAddressId.T(), 0, "".C());
            model.AddEnumParameter(ParameterIds.BaudRateId, ParameterIds.BaudRateId.T(), ParametersEnumeration.ModbusBaudRates, ParametersEnumeration.ModbusBaudRates[0], "".C());
            model.AddEnumParameter(ParameterIds.ModbusModeId, ParameterIds.ModbusModeId.T(), ParametersEnumeration.ModbusModes, ParametersEnumeration.ModbusModes[0], "".C());
            model.AddEnumParameter(ParameterIds.DataFormatId, ParameterIds.DataFormatId.T(), ParametersEnumeration.ModbusDataFormats, ParametersEnumeration.ModbusDataFormats[0], "".C());
            model.AddBoolParameter(ParameterIds.ModbusEnabledId, ParameterIds.ModbusEnabledId.T(), false, "".C());
        }

        /// <summary>
        /// Setups PEM 1000 specific settings.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupPem1000SpecificParameters(this OnlineParameterModel model)
        {
            // The threshold is bounded to 0.1 through 1.5 and the basis to 0.01 through 1.5.
            // SetupPem500SpecificParameters adds the same two ids with narrower bounds.
            var ep1Threshold = model.AddFloatParameter(ParameterIds.ThresholdEmptyPipeId, ParameterIds.ThresholdEmptyPipeId.T(), 0, "".C());
            ep1Threshold.MinimumValue = 0.1f;
            ep1Threshold.MaximumValue = 1.5f;
            var ep1Basis = model.AddFloatParameter(ParameterIds.BasisEmptyPipeId, ParameterIds.BasisEmptyPipeId.T(), 0, "".C());
            ep1Basis.MinimumValue = 0.01f;
            ep1Basis.MaximumValue = 1.5f;

        }

        /// <summary>
        /// Setups PEM 500 specific settings.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupPem500SpecificParameters(this OnlineParameterModel model)
        {
            // Same two ids as SetupPem1000SpecificParameters, but both threshold and basis are
            // bounded to 0.1 through 1.0.
            var ep5Threshold = model.AddFloatParameter(ParameterIds.ThresholdEmptyPipeId, ParameterIds.ThresholdEmptyPipeId.T(), 0, "".C());
            ep5Threshold.MinimumValue = 0.1f;
            ep5Threshold.MaximumValue = 1.0f;
            var ep5Basis = model.AddFloatParameter(ParameterIds.BasisEmptyPipeId, ParameterIds.BasisEmptyPipeId.T(), 0, "".C());
            ep5Basis.MinimumValue = 0.1f;
            ep5Basis.MaximumValue = 1.0f;
        }
    }
}
