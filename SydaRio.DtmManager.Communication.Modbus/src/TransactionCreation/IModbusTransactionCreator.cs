/*
 * Builds Modbus transaction requests from parameter mappings, one method per function: reading
 * coils, discrete inputs, holding registers and input registers, and writing coils and holding
 * registers. Each method returns a sequence, so one call over a collection of mappings may yield
 * several requests.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fdt.Communication;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    public interface IModbusTransactionCreator
    {
        IEnumerable<TransactionRequest> CreateReadCoilRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings);
        IEnumerable<TransactionRequest> CreateReadDiscreteInputsRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings);
        IEnumerable<TransactionRequest> CreateReadHoldingRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings);
        IEnumerable<TransactionRequest> CreateReadInputRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings);
         
        /// <summary>
        /// Write methods additionally take parameter access; discrete inputs and input registers
        /// are read-only in Modbus, so they have no write method.
        /// </summary>
        IEnumerable<TransactionRequest> CreateWriteCoilRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess);

        IEnumerable<TransactionRequest> CreateWriteHoldingRegisterRequest(ReadOnlyCollection<ModbusParameterMappingBase> mappings,
                                                                          IParameterAccess parameterAccess);
    }
}
