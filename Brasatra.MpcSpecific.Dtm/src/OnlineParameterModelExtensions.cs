using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;
using static MpcSpecific.Dtm.ExtensionBase;

namespace Brasatra.MpcSpecific.Dtm
{
    /// <summary>
    /// Extension methods that register the parameters of the Modbus pressure transmitter on an
    /// online parameter model. Values packed into an auxiliary coefficient get one rule from the
    /// coefficient to the value; only values written back through the coefficient also get a rule
    /// the other way, because a rule callback reads the first source of its target.
    /// </summary>
    public static class OnlineParameterModelExtensions
    {
        /// <summary>
        /// Registers the holding register values, the coefficients and the values packed into
        /// auxiliary coefficients 0, 1, 2, 4 and 5.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupMpcParameters(this OnlineParameterModel model)
        {
            // Holding registers: measured values, read only.
            model.AddFloatParameter(ParameterIds.PercentRangeId, T(ParameterIds.PercentRangeId), 0, C("%"), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.PvId, T(ParameterIds.PvId), 0, C(""), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.Sensor2PressureId, T(ParameterIds.Sensor2PressureId), 0, C(""), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.tvId, T(ParameterIds.tvId), 0, C(""), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.SvId, T(ParameterIds.SvId), 0, C(""), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.Sensor2TempId, T(ParameterIds.Sensor2TempId), 0, C("°C"), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.UserPressureShiftId, T(ParameterIds.UserPressureShiftId), 0, C(""), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.CurrentLoopId, T(ParameterIds.CurrentLoopId), 0, C("mA"), false, true, false, true, true);
            model.AddFloatParameter(ParameterIds.UpperSensorLimitId, T(ParameterIds.UpperSensorLimitId), 0, C(""), false, true, false, true, false);
            model.AddFloatParameter(ParameterIds.LowerSensorLimitId, T(ParameterIds.LowerSensorLimitId), 0, C(""), false, true, false, true, false);

            // Coefficients (private function codes 100/101).
            model.AddFloatParameter(ParameterIds.DampingId, T(ParameterIds.DampingId), 0, C("s"));
            model.AddFloatParameter(ParameterIds.MinSpanId, T(ParameterIds.MinSpanId), 0, C(""));
            model.AddFloatParameter(ParameterIds.UpperRangeValueId, T(ParameterIds.UpperRangeValueId), 0, C(""));
            model.AddFloatParameter(ParameterIds.LowerRangeValueId, T(ParameterIds.LowerRangeValueId), 0, C(""));
            model.AddFloatParameter(ParameterIds.MaxWorkTempId, T(ParameterIds.MaxWorkTempId), 0, C("°C"));
            model.AddFloatParameter(ParameterIds.MinWorkTempId, T(ParameterIds.MinWorkTempId), 0, C("°C"));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients0Id, T(ParameterIds.AuxilaryCoefficients0Id), 0, C(""));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients1Id, T(ParameterIds.AuxilaryCoefficients1Id), 0, C(""));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients2Id, T(ParameterIds.AuxilaryCoefficients2Id), 0, C(""));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients4Id, T(ParameterIds.AuxilaryCoefficients4Id), 0, C(""));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients5Id, T(ParameterIds.AuxilaryCoefficients5Id), 0, C(""));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients6Id, T(ParameterIds.AuxilaryCoefficients6Id), 0, C(""));
            // The offline twin of coefficient 6 (0x83): a write of 0x83 may pre-read it, so it is
            // registered on every device; only LCD devices register it offline, so only they
            // upload and download it. The display settings are unpacked in the offline model.
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients6OfflineId, T(ParameterIds.AuxilaryCoefficients6Id), 0, C(""));

            // Coefficient 0: byte 0 is the pressure unit, byte 1 the transfer function.
            model.AddEnumParameter(ParameterIds.PrimaryVariableUnitId, T(ParameterIds.PrimaryVariableUnitId), UnitsEnumeration.Entries, UnitsEnumeration.Entries[0], C(""));
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients0Id, BaseValueType.Float, ParameterIds.PrimaryVariableUnitId, BaseValueType.String, UpdateValueFromSource, arg: 0);
            model.AddReferenceRule(ParameterIds.PrimaryVariableUnitId, BaseValueType.String, ParameterIds.AuxilaryCoefficients0Id, BaseValueType.Float, UpdateSourceFromParticleParam, arg: 0);
            model.AddEnumParameter(ParameterIds.TransferFunctionCodeId, T(ParameterIds.TransferFunctionCodeId), ParametersEnumeration.TransferFunctions, ParametersEnumeration.TransferFunctions[0], C(""), false, true, false, true, false);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients0Id, BaseValueType.Float, ParameterIds.TransferFunctionCodeId, BaseValueType.String, UpdateValueFromSource, arg: 1);

            // The offline twin of coefficient 0 carries the unit through upload and download; the
            // unit itself is unpacked in the offline model only.
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients0OfflineId, T(ParameterIds.AuxilaryCoefficients0Id), 0, C(""));

            // Every pressure value shows the selected unit.
            foreach (var pressureId in new[] { ParameterIds.PvId, ParameterIds.Sensor2PressureId, ParameterIds.UserPressureShiftId, ParameterIds.UpperSensorLimitId,
                ParameterIds.LowerSensorLimitId, ParameterIds.UpperRangeValueId, ParameterIds.LowerRangeValueId, ParameterIds.MinSpanId })
            {
                model.AddReferenceRule(ParameterIds.PrimaryVariableUnitId, BaseValueType.String, pressureId, BaseValueType.Float, UpdateUnit, arg: ParameterIds.PrimaryVariableUnitId);
            }

            // Coefficient 1: address, baud rate and RS mode. They are changed by function codes
            // 102 and 103, not by writing the coefficient, so there is no rule back.
            model.AddByteParameter(ParameterIds.AddressId, T(ParameterIds.AddressId), 0, C(""));
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients1Id, BaseValueType.Float, ParameterIds.AddressId, BaseValueType.String, UpdateValueFromSource, arg: 0);
            model.AddEnumParameter(ParameterIds.BaudRatesId, T(ParameterIds.BaudRatesId), ParametersEnumeration.BaudRates, ParametersEnumeration.BaudRates[0], C(""));
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients1Id, BaseValueType.Float, ParameterIds.BaudRatesId, BaseValueType.String, UpdateValueFromSource, arg: 1);
            model.AddEnumParameter(ParameterIds.ParityId, T(ParameterIds.ParityId), ParametersEnumeration.Parities, ParametersEnumeration.Parities[0], C(""));
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients1Id, BaseValueType.Float, ParameterIds.ParityId, BaseValueType.String, UpdateParityMpc3FromSource, arg: 2);

            // Coefficient 2: write protection, changed by the actions.
            model.AddBoolParameter(ParameterIds.WriteProtectId, T(ParameterIds.WriteProtectId), false, C(""), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients2Id, BaseValueType.Float, ParameterIds.WriteProtectId, BaseValueType.String, UpdateValueFromSource, arg: 0);

            // Coefficients 4 and 5: communication counters, two 16-bit values each.
            model.AddIntParameter(ParameterIds.BusCommErrorCounterId, T(ParameterIds.BusCommErrorCounterId), 0, C(""), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients4Id, BaseValueType.Float, ParameterIds.BusCommErrorCounterId, BaseValueType.String, UpdateInt16ValueFromSource, arg: 0);
            model.AddIntParameter(ParameterIds.SlaveExceptionCounterId, T(ParameterIds.SlaveExceptionCounterId), 0, C(""), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients4Id, BaseValueType.Float, ParameterIds.SlaveExceptionCounterId, BaseValueType.String, UpdateInt16ValueFromSource, arg: 2);
            model.AddIntParameter(ParameterIds.RxModeCounterId, T(ParameterIds.RxModeCounterId), 0, C(""), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients5Id, BaseValueType.Float, ParameterIds.RxModeCounterId, BaseValueType.String, UpdateInt16ValueFromSource, arg: 0);
            model.AddIntParameter(ParameterIds.CrcRxErrorCounterId, T(ParameterIds.CrcRxErrorCounterId), 0, C(""), false, true, false, true, true);
            model.AddReferenceRule(ParameterIds.AuxilaryCoefficients5Id, BaseValueType.Float, ParameterIds.CrcRxErrorCounterId, BaseValueType.String, UpdateInt16ValueFromSource, arg: 2);
        }

        /// <summary>
        /// Registers the display settings packed into auxiliary coefficient 6 (devices whose name
        /// starts with "AP") for the online page.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupLcdMpcParameters(this OnlineParameterModel model)
        {
            AddLcdParameters(model, ParameterIds.AuxilaryCoefficients6Id, ParameterIds.LocalOperationId, ParameterIds.ConfigurationId,
                ParameterIds.Lcd1VariableId, ParameterIds.Lcd2VariableId, ParameterIds.DecimalPointId);
        }

        /// <summary>
        /// UpdateCoeffLcd reads its sources in registration order: local operation (byte 3),
        /// configuration (byte 2), LCD 1 and LCD 2 variables (byte 1), decimal point (byte 0).
        /// </summary>
        private static void AddLcdParameters(OnlineParameterModel model, string coefficientId, string localOperationId, string configurationId,
            string lcd1VariableId, string lcd2VariableId, string decimalPointId)
        {
            model.AddEnumParameter(localOperationId, T(ParameterIds.LocalOperationId), ParametersEnumeration.LocalOperations, ParametersEnumeration.LocalOperations[0], C(""));
            model.AddEnumParameter(configurationId, T(ParameterIds.ConfigurationId), ParametersEnumeration.Configurations, ParametersEnumeration.Configurations[0], C(""));
            model.AddEnumParameter(lcd1VariableId, T(ParameterIds.Lcd1VariableId), ParametersEnumeration.Lcd1Variables, ParametersEnumeration.Lcd1Variables[0], C(""));
            model.AddEnumParameter(lcd2VariableId, T(ParameterIds.Lcd2VariableId), ParametersEnumeration.Lcd2Variables, ParametersEnumeration.Lcd2Variables[0], C(""));
            model.AddEnumParameter(decimalPointId, T(ParameterIds.DecimalPointId), ParametersEnumeration.DecimalPoints, ParametersEnumeration.DecimalPoints[0], C(""));

            model.AddReferenceRule(coefficientId, BaseValueType.Float, localOperationId, BaseValueType.String, UpdateValueFromSource, arg: 3);
            model.AddReferenceRule(coefficientId, BaseValueType.Float, configurationId, BaseValueType.String, UpdateValueFromSource, arg: 2);
            model.AddReferenceRule(coefficientId, BaseValueType.Float, lcd1VariableId, BaseValueType.String, UpdateLcdVar1ValueFromSource, arg: 1);
            model.AddReferenceRule(coefficientId, BaseValueType.Float, lcd2VariableId, BaseValueType.String, UpdateLcdVar2ValueFromSource, arg: 1);
            model.AddReferenceRule(coefficientId, BaseValueType.Float, decimalPointId, BaseValueType.String, UpdateValueFromSource, arg: 0);

            foreach (var sourceId in new[] { localOperationId, configurationId, lcd1VariableId, lcd2VariableId, decimalPointId })
            {
                model.AddReferenceRule(sourceId, BaseValueType.String, coefficientId, BaseValueType.Float, UpdateCoeffLcd);
            }
        }
    }
}
