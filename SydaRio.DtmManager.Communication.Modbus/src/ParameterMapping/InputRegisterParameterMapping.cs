using System;

using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// <para>Defines input register parameter mapping.</para>
    /// </summary>
    /// <typeparam name="T">Type of parameter assigned to this mapping.</typeparam>
    public class InputRegisterParameterMapping<T> : InputRegisterParameterMappingBase
    {
        #region fields

        /// <summary>Identifier of the property holding the raw value.</summary>
        private const ushort RawValuePropertyId = 17;

        /// <summary>Identifier of the property holding the sent flag.</summary>
        private const ushort IsSentPropertyId = 6;

        /// <summary>Identifier of the property holding the text value.</summary>
        private const ushort ValuePropertyId = 14;

        /// <summary>Holds instance of delegate for converting to type T.</summary>
        private ConvertToTargetType<T> _convertToTargetType;

        #endregion


        #region constructors

        /// <summary>
        /// <para>Inits a new instance of <see cref="InputRegisterParameterMapping{T}">InputRegisterParameterMapping of type T</see>.</para>
        /// </summary>
        /// <param name="parameterId">Unique parameter identifier.</param>
        /// <param name="address">Modbus address</param>
        /// <param name="bitPosition">represents offset of parameter within modbus memory map.</param>
        /// <param name="bitLength">bit length of parameter.</param>
        /// <param name="convertToTargetType">Converter function.</param>
        public InputRegisterParameterMapping(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength,
            ConvertToTargetType<T> convertToTargetType)
            : base(parameterId, address, bitPosition, bitLength)
        {
            // Only a read converter is needed, because input registers are never written back to
            // the device.
            InitializeConverter(convertToTargetType);
        }

        #endregion

        /// <summary>
        /// <para>Gets <paramref name="rawData">data</paramref> bytes and uses
        /// <paramref name="parameterAccess"/> to sets them to
        /// a parameter of type <see cref="T:SydaRio.DtmManager.Parameter.Parameter">Parameter</see>.</para>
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
                // Raw data is converted before any property is touched, so a failing conversion
                // leaves the parameter as it was.
                var convertedValue = _convertToTargetType.Invoke(rawData, BitPosition, BitLength);

                if (lpParameter.HasProperty(RawValuePropertyId))
                {
                    // Each property is written only when the parameter defines it; a parameter
                    // that is not found is skipped without an error.
                    lpParameter.SetProperty(RawValuePropertyId, convertedValue);
                }
                if (lpParameter.HasProperty(IsSentPropertyId))
                {
                    lpParameter.SetProperty(IsSentPropertyId, false);
                }
                if (lpParameter.HasProperty(ValuePropertyId))
                {
                    lpParameter.SetProperty(ValuePropertyId, (string)null);
                }
            }
        }

        /// <summary>Initializes <see cref="T:SydaRio.DtmManager.Communication.Modbus.Converter.ConvertFunction">modbus converter functions</see>.</summary>
        /// <param name="convertToTargetType">Converter function.</param>
        private void InitializeConverter(ConvertToTargetType<T> convertToTargetType)
        {
            if (convertToTargetType == null)
            {
                throw new ArgumentNullException("convertToTargetType");
            }

            _convertToTargetType = convertToTargetType;
        }
    }
}
