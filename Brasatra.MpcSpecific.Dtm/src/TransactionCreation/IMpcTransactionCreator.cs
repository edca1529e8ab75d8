/*
 * Declares the four request builders that the bus-mapping job uses to turn classified parameter
 * mappings into transaction requests. They are split between holding registers and coefficients,
 * and between reads and writes. The write builders also receive the parameter access, from which
 * values can be read. The job calls the write builders before the read builders and appends all
 * their results into one list.
 */
using Fdt.Communication;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.DataInformation;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    internal interface IMpcTransactionCreator
    {
        /// <summary>
        /// Read builders take only the mappings, with no parameter access.
        /// </summary>
        IEnumerable<TransactionRequest> CreateReadHoldingRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings);
        IEnumerable<TransactionRequest> CreateWriteHoldingRegisterRequest(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess);
        IEnumerable<TransactionRequest> CreateWriteCoefficientsRequests(ReadOnlyCollection<ModbusParameterMappingBase> coefficientsRegisterParameterMappings, IParameterAccess parameterAccess);
        IEnumerable<TransactionRequest> CreateReadCoefficientsRequests(ReadOnlyCollection<ModbusParameterMappingBase> coefficientsRegisterParameterMappings);
    }
}
