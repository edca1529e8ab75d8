using System;

using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// <para>Defines coil parameter mapping.</para>
    /// </summary>
    public class CoilParameterMapping : ModbusParameterMappingBase
    {
        /// <summary>Identifier of the property holding the raw value.</summary>
        private const ushort RawValuePropertyId = 17;

        /// <summary>Identifier of the property holding the sent flag.</summary>
        private const ushort IsSentPropertyId = 6;

        /// <summary>Identifier of the property holding the text value.</summary>
        private const ushort ValuePropertyId = 14;

        /// <summary>
        /// Init new instance of <see cref="CoilParameterMapping">CoilParameterMapping</see>
        /// </summary>
        /// <param name="parameterId">Unique parameter identifier.</param>
        /// <param name="address">Modbus address</param>
        /// <param name="bitPosition">represents offset of parameter within modbus memory map.</param>
        /// <param name="bitLength">bit length of parameter.</param>
        public CoilParameterMapping(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength)
            : base(parameterId, address, bitPosition, bitLength)
        {
        }

        /// <summary>
        /// Gets the value of the mapped parameter.
        /// </summary>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Gets thrown if one of arguments is a <see langword="null"/>.
        /// </exception>
        public bool GetValue(IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            var lpParameter = parameterAccess.GetParameter(ParameterId);
            if (lpParameter != null)
            {
                // Reads the raw property directly; a parameter without that property is left to
                // GetProperty to handle.
                return lpParameter.GetProperty<bool>(RawValuePropertyId);
            }

            // A missing parameter is an error when reading, whereas SetValue silently does nothing
            // in that case.
            throw new BusMappingException(
                string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Couldn't get the value of parameter {0}.",
                    ParameterId));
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
                // Each property is written only if the parameter has it, so a parameter that
                // carries just some of these properties still accepts the value.
                if (parameter.HasProperty(RawValuePropertyId))
                {
                    parameter.SetProperty(RawValuePropertyId, value);
                }
                if (parameter.HasProperty(IsSentPropertyId))
                {
                    // Clearing the sent flag marks the value as freshly read rather than pending a
                    // write.
                    parameter.SetProperty(IsSentPropertyId, false);
                }
                if (parameter.HasProperty(ValuePropertyId))
                {
                    // The text value is reset so that it is no longer stale against the new raw
                    // value.
                    parameter.SetProperty(ValuePropertyId, (string)null);
                }
            }
        }
    }
}
