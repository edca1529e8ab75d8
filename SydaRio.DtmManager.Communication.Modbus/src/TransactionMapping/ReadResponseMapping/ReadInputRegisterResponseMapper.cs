/*
 * Supplies the input-register hooks for the generic register read mapping, in parallel with the
 * holding-register mapper. It reads the id and register values from a
 * ModbusReadInputRegistersResponse. It turns a ModbusReadInputRegistersRequest into the inclusive
 * address range it covered, claims only input-register mappings, and lets each such mapping store
 * its register slice through SetValue. Locating and copying the slice happens in
 * ReadRegisterResponseMapper.MapToParameter; this class only checks and casts the concrete types,
 * throwing ArgumentException or BusMappingException when they don't match.
 */
using System;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using System.Globalization;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
    internal sealed class ReadInputRegisterResponseMapper : ReadRegisterResponseMapper<ModbusReadInputRegistersResponse>
    {
        public ReadInputRegisterResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper)
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        { }

        /// <summary>
        /// Pairs the response id with its register values; a response of another type raises
        /// ArgumentException.
        /// </summary>
        protected override ModbusReadResponseData<ushort[]> GetResponseData(TransactionResponse response)
        {
            var transactionResponse = response as ModbusReadInputRegistersResponse;
            if (transactionResponse == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid response type, the response type should be ModbusReadInputRegistersResponse."), "response");
            }

            string id = transactionResponse.Id;
            ushort[] values = transactionResponse.RegisterValues;

            return new ModbusReadResponseData<ushort[]>(id, values);
        }

        /// <summary>
        /// Returns the inclusive range of register addresses the request read; a request of another
        /// type raises ArgumentException.
        /// </summary>
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var modbusInputRegisterRequest = request as ModbusReadInputRegistersRequest;
            if (modbusInputRegisterRequest == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadInputRegistersRequest."), "request");
            }

            ushort startAddress = modbusInputRegisterRequest.StartAddress;
            // Inclusive end: a start of 40 with a quantity of 3 gives 42.
            int endAddress = startAddress + modbusInputRegisterRequest.Quantity - 1;
            return new ModbusAddressRange(startAddress, (ushort)endAddress);
        }

        /// <summary>
        /// This mapper claims only mappings derived from InputRegisterParameterMappingBase.
        /// </summary>
        protected override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            if (parameterMapping is InputRegisterParameterMappingBase)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the slice prepared by the base class; a mapping of the wrong type raises
        /// BusMappingException, otherwise the mapping decodes and stores the value itself.
        /// </summary>
        protected override void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            var mapping = parameterMapping as InputRegisterParameterMappingBase;
            if (mapping == null)
            {
                throw new BusMappingException(String.Format(CultureInfo.InvariantCulture, "The parameter mapping of parameter {0} isn't compatible with the transaction response type, the parameter mapping should be derived from type {1}", parameterMapping.ParameterId, typeof(InputRegisterParameterMappingBase).AssemblyQualifiedName));
            }

            mapping.SetValue(value, parameterAccess);
        }
    }
}
