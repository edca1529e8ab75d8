using System;

using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// A read-only mapping that only stores a value read from the device into the parameter store;
    /// it has no GetValue.
    /// </summary>
    public class DiscreteInputParameterMapping : ModbusParameterMappingBase
    {
        /// <summary>Identifier of the property holding the raw value.</summary>
        private const ushort RawValuePropertyId = 17;

        /// <summary>Identifier of the property holding the sent flag.</summary>
        private const ushort IsSentPropertyId = 6;

        /// <summary>Identifier of the property holding the text value.</summary>
        private const ushort ValuePropertyId = 14;

        public DiscreteInputParameterMapping(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength)
            : base(parameterId, address, bitPosition, bitLength)
        {
        }

        /// <summary>
        /// Sets <paramref name="value"/> to parameter of <see cref="T:SydaRio.DtmManager.Parameter.Types.Parameter"/>.
        /// </summary>
        /// <param name="value">Parameters value.</param>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Gets thrown if one of arguments is a <see langword="null"/>.
        /// </exception>
        public void SetValue(bool value, IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var parameter = parameterAccess.GetParameter(ParameterId);

            if (parameter != null)
            {
                // Same update sequence as the coil mapping: raw value, then sent flag, then text
                // value, each only when present.
                if (parameter.HasProperty(RawValuePropertyId))
                {
                    parameter.SetProperty(RawValuePropertyId, value);
                }
                if (parameter.HasProperty(IsSentPropertyId))
                {
                    parameter.SetProperty(IsSentPropertyId, false);
                }
                if (parameter.HasProperty(ValuePropertyId))
                {
                    parameter.SetProperty(ValuePropertyId, (string)null);
                }
            }
        }
    }
}
