/*
 * Narrows the write-response mapper base to holding-register parameter mappings, leaving the
 * response type and the address range to the concrete single-register and multiple-register
 * mappers.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping
{
    using Fdt.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;

    internal abstract class WriteRegisterResponseMapper<TResponseType> : ModbusWriteResponseMapperBase<TResponseType> where TResponseType : ModbusTransactionResponse
    {
        protected WriteRegisterResponseMapper(IModbusTransactionResponseMapper nextMapper)
            : base(nextMapper)
        {
        }

        /// <summary>
        /// Any other mapping kind, such as a coefficient mapping, is skipped.
        /// </summary>
        protected override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            if (parameterMapping is HoldingRegisterParameterMappingBase)
            {
                return true;
            }

            return false;
        }
    }
}
