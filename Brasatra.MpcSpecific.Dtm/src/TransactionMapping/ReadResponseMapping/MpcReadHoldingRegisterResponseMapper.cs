/*
 * Maps Modbus read-holding-registers responses onto holding-register parameter mappings. The base
 * claims any ModbusReadHoldingRegistersResponse. This class supplies the register values, the
 * inclusive address range of the original request and the type filter. ReadRegisterResponseMapper
 * then picks each mapping's registers out of the values before SetParameterValue stores them.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping
{
    using System;
    using System.Globalization;

    using Fdt.Communication;
    using Fdt.Communication.Modbus;

    using SydaRio.DtmManager.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
    using SydaRio.DtmManager.Communication.BusMapping.Logging;

    using SydaRio.DtmManager.Parameter.ParameterAccess;

    internal class MpcReadHoldingRegisterResponseMapper : ReadRegisterResponseMapper<ModbusReadHoldingRegistersResponse>
    {
        public MpcReadHoldingRegisterResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper)
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        {

        }

        /// <summary>
        /// Returns the response's RegisterValues as they are; ReadRegisterResponseMapper indexes
        /// them relative to the request's start address.
        /// </summary>
        protected override ModbusReadResponseData<ushort[]> GetResponseData(TransactionResponse response)
        {
            var modbusReadHoldingRegistersResponse = response as ModbusReadHoldingRegistersResponse;
            if (modbusReadHoldingRegistersResponse == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid response type, the response type should be ModbusReadHoldingRegistersResponse."), "response");
            }

            var responseId = modbusReadHoldingRegistersResponse.Id;
            var responseData = modbusReadHoldingRegistersResponse.RegisterValues;
            return new ModbusReadResponseData<ushort[]>(responseId, responseData);
        }

        /// <summary>
        /// The range runs from StartAddress to StartAddress plus Quantity minus one, both included,
        /// so start 100 with Quantity 10 gives 100 to 109. The sum is an int cast back to ushort,
        /// so an end past 65535 wraps.
        /// </summary>
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var mpcModbusReadHoldingRegisterRequest = request as ModbusReadHoldingRegistersRequest;

            if (mpcModbusReadHoldingRegisterRequest == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadHoldingRegistersRequest."), "request");
            }

            var startAddress = mpcModbusReadHoldingRegisterRequest.StartAddress;
            var endAddress = startAddress + mpcModbusReadHoldingRegisterRequest.Quantity - 1;

            return new ModbusAddressRange(startAddress, (ushort)endAddress);
        }

        /// <summary>
        /// Only holding-register mappings are selected; other mapping types in the same address
        /// range are ignored.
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
        /// Stores the extracted registers via the mapping's SetValue. A mapping of another type
        /// throws BusMappingException, which the base class turns into an analysis error for that
        /// parameter.
        /// </summary>
        protected override void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            var holdingRegisterParameterMapping = parameterMapping as HoldingRegisterParameterMappingBase;
            if (holdingRegisterParameterMapping == null)
            {
                throw new BusMappingException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The parameter mapping of parameter {0} isn't compatible with the transaction response type, the parameter mapping should be derived from type {1}",
                        parameterMapping.ParameterId,
                        typeof(HoldingRegisterParameterMappingBase).AssemblyQualifiedName));
            }
            holdingRegisterParameterMapping.SetValue(value, parameterAccess);
        }
    }
}
