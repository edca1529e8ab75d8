using System;
using System.Collections.Generic;
using System.Linq;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;
using static MpcSpecific.Dtm.ExtensionBase;

namespace Brasatra.MpcSpecific.Dtm
{
    /// <summary>
    /// Extension methods that register the offline parameters of the Modbus pressure transmitter.
    /// Upload and download copy only ids that exist online and offline, so only the ids the MPC
    /// mapping maps (damping and the offline twins of coefficients 0 and 6) are also registered
    /// online. The values packed into those coefficients exist only here and are kept in step
    /// with their coefficient by rules in both directions: an upload sets the coefficient and the
    /// rules fill the values, an edited value patches its bits of the coefficient, which a
    /// download then writes.
    /// </summary>
    public static class OfflineParameterModelExtensions
    {
        /// <summary>
        /// Registers the damping and the pressure unit with the coefficient that carries it
        /// (coefficient 0, byte 0).
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupMpcParameters(this OfflineParameterModel model)
        {
            model.AddFloatParameter(ParameterIds.DampingId, T(ParameterIds.DampingId), 0, C("s"));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients0OfflineId, T(ParameterIds.AuxilaryCoefficients0Id), 0, C(""));
            model.AddEnumParameter(ParameterIds.PrimaryVariableUnitOfflineId, T(ParameterIds.PrimaryVariableUnitId), UnitsEnumeration.Entries, UnitsEnumeration.Entries[0], C(""));
            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients0OfflineId, new PackedField(ParameterIds.PrimaryVariableUnitOfflineId, 0, 0, 0xFF));
        }

        /// <summary>
        /// Registers the display settings and coefficient 6 that carries them (devices whose name
        /// starts with "AP"): byte 3 local operation, byte 2 configuration, byte 1 LCD variables
        /// (bit 0 first, bits 1-5 second), byte 0 decimal point.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupLcdMpcParameters(this OfflineParameterModel model)
        {
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients6OfflineId, T(ParameterIds.AuxilaryCoefficients6Id), 0, C(""));
            model.AddEnumParameter(ParameterIds.LocalOperationOfflineId, T(ParameterIds.LocalOperationId), ParametersEnumeration.LocalOperations, ParametersEnumeration.LocalOperations[0], C(""));
            model.AddEnumParameter(ParameterIds.ConfigurationOfflineId, T(ParameterIds.ConfigurationId), ParametersEnumeration.Configurations, ParametersEnumeration.Configurations[0], C(""));
            model.AddEnumParameter(ParameterIds.Lcd1VariableOfflineId, T(ParameterIds.Lcd1VariableId), ParametersEnumeration.Lcd1Variables, ParametersEnumeration.Lcd1Variables[0], C(""));
            model.AddEnumParameter(ParameterIds.Lcd2VariableOfflineId, T(ParameterIds.Lcd2VariableId), ParametersEnumeration.Lcd2Variables, ParametersEnumeration.Lcd2Variables[0], C(""));
            model.AddEnumParameter(ParameterIds.DecimalPointOfflineId, T(ParameterIds.DecimalPointId), ParametersEnumeration.DecimalPoints, ParametersEnumeration.DecimalPoints[0], C(""));

            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients6OfflineId, new PackedField(ParameterIds.LocalOperationOfflineId, 3, 0, 0xFF));
            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients6OfflineId, new PackedField(ParameterIds.ConfigurationOfflineId, 2, 0, 0xFF));
            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients6OfflineId, new PackedField(ParameterIds.Lcd1VariableOfflineId, 1, 0, 0b00000001));
            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients6OfflineId, new PackedField(ParameterIds.Lcd2VariableOfflineId, 1, 1, 0b00011111));
            // Decimal point 0 ("Auto") leaves the stored byte as it is (as UpdateCoeffLcd does).
            AddPackedValueRules(model, ParameterIds.AuxilaryCoefficients6OfflineId, new PackedField(ParameterIds.DecimalPointOfflineId, 0, 0, 0xFF, keepOnZero: true));
        }

        /// <summary>
        /// Ties an enumeration to its bits of a coefficient, in both directions. Each value writes
        /// only its own bits, so a value without a matching entry leaves the others untouched.
        /// </summary>
        private static void AddPackedValueRules(OfflineParameterModel model, string coefficientId, PackedField field)
        {
            model.AddReferenceRule(coefficientId, BaseValueType.Float, field.ValueId, BaseValueType.String, UpdateOfflineValueFromCoefficient, field);
            model.AddReferenceRule(field.ValueId, BaseValueType.String, coefficientId, BaseValueType.Float, UpdateOfflineCoefficientFromValue, field);
        }

        /// <summary>
        /// Coefficient to value: the field's bits, as a signed byte when the field is a whole byte
        /// (the unit list holds codes such as -19).
        /// </summary>
        private static void UpdateOfflineValueFromCoefficient(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            PackedField field = (PackedField)state;
            FloatOfflineParameter coefficient = referencingParameters[0] as FloatOfflineParameter;
            EnumerationOfflineParameter target = targetParameter as EnumerationOfflineParameter;

            if (coefficient == null || target == null)
            {
                return;
            }

            int bits = (BitConverter.GetBytes(coefficient.Value)[field.BytePosition] >> field.Shift) & field.Mask;
            int value = field.Mask == 0xFF ? (sbyte)bits : bits;

            if (target.Value != value)
            {
                target.Value = value;
            }
        }

        /// <summary>
        /// Value to coefficient: replaces the field's bits and keeps the other bits.
        /// </summary>
        private static void UpdateOfflineCoefficientFromValue(PropertyChangedInfo propertyChangedInfo, IList<IParameter> referencingParameters,
            IParameter targetParameter, ushort targetPropertyId, object state)
        {
            PackedField field = (PackedField)state;
            EnumerationOfflineParameter source = referencingParameters.FirstOrDefault(p => p.Id == field.ValueId) as EnumerationOfflineParameter;
            FloatOfflineParameter target = targetParameter as FloatOfflineParameter;

            if (source == null || target == null || (field.KeepOnZero && source.Value == 0))
            {
                return;
            }

            byte[] bytes = BitConverter.GetBytes(target.Value);
            bytes[field.BytePosition] = (byte)((bytes[field.BytePosition] & ~(field.Mask << field.Shift)) | ((source.Value & field.Mask) << field.Shift));
            float value = BitConverter.ToSingle(bytes, 0);

            if (BitConverter.ToInt32(bytes, 0) != BitConverter.ToInt32(BitConverter.GetBytes(target.Value), 0))
            {
                target.Value = value;
            }
        }

        /// <summary>
        /// Bits of a coefficient that hold the value <see cref="ValueId"/>: <see cref="Mask"/> after
        /// shifting right by <see cref="Shift"/> within byte <see cref="BytePosition"/> (0 lowest).
        /// </summary>
        private sealed class PackedField
        {
            public PackedField(string valueId, int bytePosition, int shift, int mask, bool keepOnZero = false)
            {
                ValueId = valueId;
                BytePosition = bytePosition;
                Shift = shift;
                Mask = mask;
                KeepOnZero = keepOnZero;
            }

            public string ValueId { get; }

            public int BytePosition { get; }

            public int Shift { get; }

            public int Mask { get; }

            public bool KeepOnZero { get; }
        }
    }
}
