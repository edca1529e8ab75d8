using System;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
    /// <summary>
    /// Defines a mapping between a parameter value and a block of registers.
    /// </summary>
    public abstract class CoefficientsParameterMappingBase : ModbusParameterMappingBase
    {
        /// <summary>
        /// Gets the value of parameter based on the parameterId.
        /// </summary>
        /// <param name="parameterAccess">To access parameter.</param>
        /// <returns>The value represented by short.</returns>
        public abstract ushort[] GetValue(IParameterAccess parameterAccess);

        /// <summary>
        /// Sets the value of parameter based on the parameterId.
        /// </summary>
        /// <param name="rawData">The raw ushort array data.</param>
        /// <param name="parameterAccess">To access parameter.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public abstract void SetValue(ushort[] rawData, IParameterAccess parameterAccess);

        /// <summary>
        /// Initializes a new instance of the <see cref="CoefficientsParameterMappingBase"/> class.
        /// </summary>
        /// <param name="parameterId">The parameter ID.</param>
        /// <param name="address">The address.</param>
        /// <param name="bitPosition">The bit position.</param>
        /// <param name="bitLength">Length of the bit.</param>
        protected CoefficientsParameterMappingBase(
            string parameterId, 
            ushort address, 
            int bitPosition, 
            int bitLength)
            : base(
                parameterId, 
                address, 
                bitPosition, 
                bitLength)
        {
        }
    }
}
