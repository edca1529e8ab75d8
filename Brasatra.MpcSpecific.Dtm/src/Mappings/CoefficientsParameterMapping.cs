using System;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Parameter.Types;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
    /// <summary>
    /// Defines a mapping between a parameter value and a block of registers.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class CoefficientsParameterMapping<T> : CoefficientsParameterMappingBase
    {
        // Property id of the parameter value.
        private const ushort ValuePropertyId = 17;

        // Property id of the dirty flag.
        private const ushort IsDirtyPropertyId = 6;

        // Property id of the error string.
        private const ushort ErrorStringPropertyId = 14;

        // Defines a conversion method from a target parameter to ushort array.
        private ConvertToTargetType<T> _convertToTargetType;

        // Defines a convert method from a ushort array to a target parameter.
        private ConvertFromTargetType<T> _convertFromTargetType;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoefficientsParameterMapping{T}"/> class.
        /// </summary>
        /// <param name="parameterId">The parameter ID.</param>
        /// <param name="address">The address.</param>
        /// <param name="bitPosition">The bit position.</param>
        /// <param name="bitLength">Length of the bit.</param>
        /// <param name="convertToTargetType">To convert the ushort array to the target type.</param>
        /// <param name="convertFromTargetType">To convert the target type to ushort array.</param>
        public CoefficientsParameterMapping(
            string parameterId,
            ushort address,
            int bitPosition,
            int bitLength,
            ConvertToTargetType<T> convertToTargetType,
            ConvertFromTargetType<T> convertFromTargetType)
            : base(parameterId, address, bitPosition, bitLength)
        {
            InitializeConverter(convertToTargetType, convertFromTargetType);
        }

        /// <summary>
        /// Gets the value of parameter based on the parameterId.
        /// </summary>
        /// <param name="parameterAccess">To access parameter.</param>
        /// <returns>The raw ushort value.</returns>
        public override ushort[] GetValue(IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var parameter = parameterAccess.GetParameter(ParameterId);

            // A missing parameter, or one without a value property, throws instead of sending a
            // default value.
            if ((parameter != null) && parameter.HasProperty(ValuePropertyId))
            {
                // The stored object is converted to T first, so a boxed value of another numeric
                // type can still reach the typed converter.
                var value = (T) Convert.ChangeType(
                    parameter.GetProperty<object>(ValuePropertyId),
                    typeof (T));
                // The converter receives the bit position and length so it can place the value
                // into the register words itself.
                return _convertFromTargetType(value, BitPosition, BitLength);
            }

            throw new BusMappingException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Couldn't get the value of parameter {0}.",
                    ParameterId));
        }

        /// <summary>
        /// Sets the value of parameter based on the parameterId.
        /// </summary>
        /// <param name="rawData">The raw ushort array value.</param>
        /// <param name="parameterAccess">To access parameter.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override void SetValue(ushort[] rawData, IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var parameter = parameterAccess.GetParameter(ParameterId);

            // A parameter that cannot be found is silently skipped on read-back, unlike GetValue,
            // which throws.
            if (parameter != null)
            {
                // Raw data is converted only after the parameter is found, so the converter runs
                // only when there is a parameter to update.
                var value = _convertToTargetType(rawData, BitPosition, BitLength);

                if (parameter.HasProperty(ValuePropertyId))
                {
                    parameter.SetProperty(ValuePropertyId, value);
                }

                // After a successful read the parameter matches the device, so the dirty flag is
                // cleared.
                if (parameter.HasProperty(IsDirtyPropertyId))
                {
                    parameter.SetProperty(IsDirtyPropertyId, false);
                }

                if (parameter.HasProperty(ErrorStringPropertyId))
                {
                    // Any earlier error text is cleared by setting it to null.
                    parameter.SetProperty<string>(ErrorStringPropertyId, null);
                }
            }
        }

        /// <summary>
        /// Initializes the converters.
        /// </summary>
        /// <param name="convertToTargetType">Type of the convert to target.</param>
        /// <param name="convertFromTargetType">Type of the convert from target.</param>
        private void InitializeConverter(ConvertToTargetType<T> convertToTargetType, ConvertFromTargetType<T> convertFromTargetType)
        {
            // Both converters are required up front so that GetValue and SetValue can call them
            // without further null checks.
            if (convertToTargetType == null)
            {
                throw new ArgumentNullException("convertToTargetType");
            }

            if (convertFromTargetType == null)
            {
                throw new ArgumentNullException("convertFromTargetType");
            }

            _convertToTargetType = convertToTargetType;
            _convertFromTargetType = convertFromTargetType;
        }
    }
}
