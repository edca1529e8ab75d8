using System;

using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    /// <summary>
    /// <para>
    /// Provides and abstraction for holding register parameter mapping.
    /// </para>
    /// </summary>
    public abstract class HoldingRegisterParameterMappingBase : ModbusParameterMappingBase
    {
        /// <summary>
        /// Gets values of parameters and converts them into raw data.
        /// </summary>
        /// <param name="parameterAccess">
        /// Contains all parameters of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.Driver"/>.
        /// </param>
        /// <returns>Converted value of parameter in raw format.</returns>
        public abstract ushort[] GetValue(IParameterAccess parameterAccess);

        /// <summary>
        /// Gets <paramref name="rawData"/> and sets to given <see cref="T:SydaRio.DtmManager.Parameter.Types.Parameter"/>.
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
        /// Inits new instance of <see cref="T:SydaRio.DtmManager.CommunicationComponent.Modbus.HoldingRegisterParameterMappingBase">HoldingRegisterParameterMappingBase</see>
        /// </summary>
        /// <param name="parameterId">Unique parameter identifier.</param>
        /// <param name="address">Modbus address</param>
        /// <param name="bitPosition">represents offset of parameter within modbus memory map.</param>
        /// <param name="bitLength">bit length of parameter.</param>
        protected HoldingRegisterParameterMappingBase(
            string parameterId,
            ushort address,
            Int32 bitPosition,
            Int32 bitLength)
            : base(parameterId, address, bitPosition, bitLength)
        {
        }
    }
}
