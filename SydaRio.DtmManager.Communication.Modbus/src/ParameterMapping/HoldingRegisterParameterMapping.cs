using System;

using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// <para>Defines holding register parameter mapping.</para>
    /// </summary>
    /// <typeparam name="T">Type of parameter assigned to this mapping.</typeparam>
    public class HoldingRegisterParameterMapping<T> : HoldingRegisterParameterMappingBase
    {
        /// <summary>Identifier of the property holding the raw value.</summary>
        private const ushort RawValuePropertyId = 17;

        /// <summary>Identifier of the property holding the sent flag.</summary>
        private const ushort IsSentPropertyId = 6;

        /// <summary>Identifier of the property holding the text value.</summary>
        private const ushort ValuePropertyId = 14;

        /// <summary>Holds instance of delegate for converting data from external format to model type T.</summary>
        private ConvertToTargetType<T> _convertToTargetType;

        /// <summary>Holds instance of delegate for converting data from model type T to external format.</summary>
        private ConvertFromTargetType<T> _convertFromTargetType;

        /// <summary>
        /// <para>Inits a new instance of <see cref="HoldingRegisterParameterMapping{T}">HoldingRegisterParameterMapping of type T</see>.</para>
        /// </summary>
        /// <param name="parameterId">Unique parameter identifier.</param>
        /// <param name="address">Modbus address</param>
        /// <param name="bitPosition">represents offset of parameter within modbus memory map.</param>
        /// <param name="bitLength">bit length of parameter.</param>
        /// <param name="convertToTargetType">Delegate for converting raw data into type T.</param>
        /// <param name="convertFromTargetType">Delegate for converting T into raw data.</param>
        public HoldingRegisterParameterMapping(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength,
            ConvertToTargetType<T> convertToTargetType,
            ConvertFromTargetType<T> convertFromTargetType)
            : base(parameterId, address, bitPosition, bitLength)
        {
            // Both delegates are required, because a holding register is both read and written.
            InitializeConverter(convertToTargetType, convertFromTargetType);
        }

        /// <summary>
        /// <para>Gets value from a parameter of type <see cref="T:SydaRio.DtmManager.Parameter.Parameter">Parameter</see>
        /// and converts it into raw format.</para>
        /// </summary>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>.
        /// </param>
        /// <returns>Converted value of parameter in raw format.</returns>
        /// <exception cref="BusMappingException">
        /// Gets thrown if the parameter or its value could not be found.
        /// </exception>
        public override ushort[] GetValue(IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var lpParameter = parameterAccess.GetParameter(ParameterId);
            // A parameter without a raw value property is treated the same as a missing parameter
            // and throws.
            if (lpParameter != null && lpParameter.HasProperty(RawValuePropertyId))
            {
                var value = lpParameter.GetProperty<object>(RawValuePropertyId);
                // The stored object may be of a different numeric or string type, so it is changed
                // to T first; an incompatible value makes Convert.ChangeType throw.
                var convertedValue = (T)Convert.ChangeType(value, typeof(T));

                // The configured bitLength is passed on, but some converters ignore it and use the
                // full width of their type.
                return _convertFromTargetType.Invoke(convertedValue, BitPosition, BitLength);
            }

            throw new BusMappingException(
                string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Couldn't get the value of parameter {0}.",
                    ParameterId));
        }

        /// <summary>
        /// <para>Gets <paramref name="rawData">data</paramref> bytes and uses <paramref name="parameterAccess"/>
        /// to ser them to a parameter of type <see cref="T:SydaRio.DtmManager.Parameter.Parameter">Parameter</see></para>
        /// </summary>
        /// <param name="rawData">Raw data buffer read from device.</param>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Gets thrown if one of arguments is a <see langword="null"/>.
        /// </exception>
        public override void SetValue(ushort[] rawData, IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var lpParameter = parameterAccess.GetParameter(ParameterId);
            if (lpParameter != null)
            {
                // The conversion runs before any property is written, so a conversion exception
                // leaves the parameter unchanged.
                var convertedValue = _convertToTargetType.Invoke(rawData, BitPosition, BitLength);

                if (lpParameter.HasProperty(RawValuePropertyId))
                {
                    lpParameter.SetProperty(RawValuePropertyId, convertedValue);
                }
                if (lpParameter.HasProperty(IsSentPropertyId))
                {
                    // Clearing the sent flag here records that the stored value came from the
                    // device.
                    lpParameter.SetProperty(IsSentPropertyId, false);
                }
                if (lpParameter.HasProperty(ValuePropertyId))
                {
                    // The text value is reset so it is rebuilt from the new raw value.
                    lpParameter.SetProperty(ValuePropertyId, (string)null);
                }
            }
        }

        /// <summary>Initializes <see cref="T:SydaRio.DtmManager.Communication.Modbus.Converter.ConvertFunction">modbus converter functions</see>.</summary>
        /// <param name="convertToTargetType">Delegate for converting raw data into type T.</param>
        /// <param name="convertFromTargetType">Delegate for converting T into raw data.</param>
        private void InitializeConverter(ConvertToTargetType<T> convertToTargetType, ConvertFromTargetType<T> convertFromTargetType)
        {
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
