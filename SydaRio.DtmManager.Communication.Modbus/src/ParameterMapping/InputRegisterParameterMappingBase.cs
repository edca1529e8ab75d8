using System;

using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// <para>
    /// Provides and abstraction for input register parameter mapping.
    /// </para>
    /// </summary>
    public abstract class InputRegisterParameterMappingBase : ModbusParameterMappingBase
    {
        /// <summary>
        /// Gets <paramref name="rawData">data</paramref> bytes and uses
        /// <paramref name="parameterAccess"/> to sets them to
        /// a parameter of type <see cref="T:SydaRio.DtmManager.Parameter.Parameter">Parameter</see>.
        /// </summary>
        /// <param name="rawData">Raw data buffer read from device.</param>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Gets thrown if one of arguments is a <see langword="null"/>.
        /// </exception>
        public abstract void SetValue(ushort[] rawData, IParameterAccess parameterAccess);

        /// <summary>
        /// Init new instance of <see cref="InputRegisterParameterMappingBase">InputRegisterParameterMappingBase</see>
        /// </summary>
        /// <param name="parameterId">Unique parameter identifier.</param>
        /// <param name="address">Modbus address</param>
        /// <param name="bitPosition">represents offset of parameter within modbus memory map.</param>
        /// <param name="bitLength">bit length of parameter.</param>
        protected InputRegisterParameterMappingBase(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength)
            : base(parameterId, address, bitPosition, bitLength)
        {
        }
    }
}
