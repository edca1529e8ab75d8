/*
 * Contract for writing a transaction response's data back into parameters, given the requests that
 * produced it and the mappings that locate each parameter.
 */
using System.Collections.Generic;
using Fdt.Communication;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping
{
    public interface IModbusTransactionResponseMapper
    {
        void MapToParameters(TransactionResponse response, IEnumerable<TransactionRequest> requests,
            IEnumerable<ModbusParameterMappingBase> parameterMappings, IParameterAccess parameterAccess);
    }
}
