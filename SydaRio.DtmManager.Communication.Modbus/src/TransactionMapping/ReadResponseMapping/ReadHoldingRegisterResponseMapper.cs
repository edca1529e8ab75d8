/*
 * Supplies the holding-register hooks for the generic register read mapping. It unpacks a
 * ModbusReadHoldingRegistersResponse into its id and register values. It derives the inclusive
 * address range that a ModbusReadHoldingRegistersRequest covered, accepts only holding-register
 * mappings, and passes each register slice to the mapping's own SetValue. The offset lookup and
 * slicing live in ReadRegisterResponseMapper.MapToParameter; this class only adapts the concrete
 * request, response and mapping types, raising ArgumentException or BusMappingException when they
 * don't match.
 */
using System;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using System.Globalization;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
    internal sealed class ReadHoldingRegisterResponseMapper : ReadRegisterResponseMapper<ModbusReadHoldingRegistersResponse>
    {
        public ReadHoldingRegisterResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper) 
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        {
        }

        /// <summary>
        /// Returns the response id paired with its register values; any other response type raises
        /// ArgumentException.
        /// </summary>
        protected override ModbusReadResponseData<ushort[]> GetResponseData(TransactionResponse response)
        {
            var transactionResponse = response as ModbusReadHoldingRegistersResponse;
            if (transactionResponse == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid response type, the response type should be ModbusReadHoldingRegistersResponse."), "response");
            }

            string id = transactionResponse.Id;
            ushort[] values = transactionResponse.RegisterValues;

            return new ModbusReadResponseData<ushort[]>(id, values);
        }

        /// <summary>
        /// Gives the inclusive range of register addresses the request read; a request of another
        /// type raises ArgumentException.
        /// </summary>
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var modbusHoldingRegisterRequest = request as ModbusReadHoldingRegistersRequest;
            if (modbusHoldingRegisterRequest == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadHoldingRegistersRequest."), "request");
            }

            ushort startAddress = modbusHoldingRegisterRequest.StartAddress;
            // Inclusive end: a start of 100 with a quantity of 10 ends at 109.
            int endAddress = startAddress + modbusHoldingRegisterRequest.Quantity - 1;
            return new ModbusAddressRange(startAddress, (ushort) endAddress);
        }

        /// <summary>
        /// Only mappings derived from HoldingRegisterParameterMappingBase are handled by this
        /// mapper.
        /// </summary>
        protected override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            if (parameterMapping is HoldingRegisterParameterMappingBase)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Receives the register slice cut out by the base class; a mapping of the wrong type
        /// raises BusMappingException, otherwise the mapping converts and stores the value through
        /// SetValue.
        /// </summary>
        protected override void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            var mapping = parameterMapping as HoldingRegisterParameterMappingBase;
            if (mapping == null)
            {
                throw new BusMappingException(String.Format(CultureInfo.InvariantCulture, "The parameter mapping of parameter {0} isn't compatible with the transaction response type, the parameter mapping should be derived from type {1}", parameterMapping.ParameterId, typeof(HoldingRegisterParameterMappingBase).AssemblyQualifiedName));
            }

            mapping.SetValue(value, parameterAccess);
        }
    }
}
