/*
 * Turns a Modbus exception response into error information on the parameters it affects, as one
 * link in a chain of response mappers. MapToParameters claims only ModbusExceptionResponse
 * instances, and any other response goes to the next mapper if one was given. For an exception
 * response it finds the request with the same Id and works out the inclusive address range that
 * request touched, based on the response's Modbus service. It then selects mappings whose type
 * fits that service and whose address lies in the range. Each selected mapping that the job state
 * accessor still allows to be mapped gets the formatted error text, and its dependent parameters
 * are set insecure with that text.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ExceptionResponseMapping
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Fdt.Communication;
    using Fdt.Communication.Modbus;

    using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
    using SydaRio.DtmManager.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;

    internal sealed class ModbusExceptionResponseMapper : IModbusTransactionResponseMapper
    {
        /// <summary>
        /// Decides per parameter whether it may still be mapped, and marks dependent parameters
        /// insecure after an error.
        /// </summary>
        private readonly IModbusBusMappingJobStateAccessor _busMappingJobStateAccessor;

        /// <summary>
        /// Next mapper in the chain; may be null, in which case responses this mapper doesn't claim
        /// are dropped.
        /// </summary>
        private readonly IModbusTransactionResponseMapper _nextMapper;

        public ModbusExceptionResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IModbusTransactionResponseMapper nextMapper)
        {
            if (busMappingJobStateAccessor == null)
            {
                throw new ArgumentNullException("busMappingJobStateAccessor");
            }

            this._busMappingJobStateAccessor = busMappingJobStateAccessor;
            this._nextMapper = nextMapper;
        }

        /// <summary>
        /// Validates all four arguments before looking at the response type, so a null argument
        /// throws even when the response would have gone to the next mapper.
        /// </summary>
        public void MapToParameters(TransactionResponse response, IEnumerable<TransactionRequest> requests, IEnumerable<ModbusParameterMappingBase> parameterMappings, IParameterAccess parameterAccess)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            if (requests == null)
            {
                throw new ArgumentNullException("requests");
            }

            if (parameterMappings == null)
            {
                throw new ArgumentNullException("parameterMappings");
            }

            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            if (response is ModbusExceptionResponse)
            {
                var modbusExceptionResponse = response as ModbusExceptionResponse;
                // Throws BusMappingException when no request has the response's Id, so an
                // unmatched response stops the whole mapping call rather than being skipped.
                var request = FindCorrespondingRequest(modbusExceptionResponse.Id, requests);
                // The range is chosen by the service the response reports, not by the request's
                // type; if the request is not of the type that service implies, the range stays 0
                // to 0.
                var modbusAddressRange = GetAddressRange(modbusExceptionResponse.ModbusService, request);
                var parameterMappingList = FindCorrespondingParameterMappings(modbusExceptionResponse.ModbusService, modbusAddressRange, parameterMappings);
                // An empty list, e.g. when no mapping falls in the range, leaves every parameter
                // untouched.
                foreach (var parameterMapping in parameterMappingList)
                {
                    if (this._busMappingJobStateAccessor.CanBeMapped(parameterMapping.ParameterId))
                    {
                        // Built once per mapping that can be mapped, but the text depends only on
                        // the response; the same text goes to SetErrorInfo and to the dependent
                        // parameters.
                        var errorMessage = this.FormatErrorMessage(modbusExceptionResponse);
                        parameterMapping.SetErrorInfo(errorMessage, parameterAccess);
                        this._busMappingJobStateAccessor.SetDependentParametersToInsecureState(parameterMapping.ParameterId, errorMessage);
                    }
                }
            }
            else
            {
                if (this._nextMapper != null)
                {
                    this._nextMapper.MapToParameters(response, requests, parameterMappings, parameterAccess);
                }
            }
        }

        /// <summary>
        /// Linear search returning the first request whose Id equals the transaction id under
        /// ordinal string equality; duplicate Ids resolve to the earliest in enumeration order.
        /// </summary>
        private TransactionRequest FindCorrespondingRequest(string transactionId, IEnumerable<TransactionRequest> requests)
        {
            foreach (var request in requests)
            {
                if (request.Id == transactionId)
                {
                    return request;
                }
            }

            throw new BusMappingException(string.Format("Can't find corresponding TransactionRequest '{0}'.", transactionId));
        }

        /// <summary>
        /// Builds an inclusive range from the request: multi-item services span start to start plus
        /// count minus one, and single-item services span one address. For example, a
        /// ReadHoldingRegisters request with StartAddress 40 and Quantity 10 gives 40 to 49. The
        /// arithmetic is cast back to ushort, so a Quantity of 0 at StartAddress 0 wraps the end to
        /// 65535.
        /// </summary>
        private ModbusAddressRange GetAddressRange(ModbusServiceEnum modbusService, TransactionRequest request)
        {
            ushort startAddress = 0;
            ushort endAddress = 0;
            if (modbusService == ModbusServiceEnum.ReadCoils)
            {
                var readCoilRequest = request as ModbusReadCoilsRequest;
                if (readCoilRequest != null)
                {
                    startAddress = readCoilRequest.StartAddress;
                    endAddress = (ushort)(startAddress + readCoilRequest.Quantity - 1);
                }
            }
            else
            {
                if (modbusService == ModbusServiceEnum.ReadDiscreteInputs)
                {
                    var readDiscreteInputRequest = request as ModbusReadDiscreteInputsRequest;
                    if (readDiscreteInputRequest != null)
                    {
                        startAddress = readDiscreteInputRequest.StartAddress;
                        endAddress = (ushort)(startAddress + readDiscreteInputRequest.Quantity - 1);
                    }
                }
                else
                {
                    if (modbusService == ModbusServiceEnum.ReadHoldingRegisters)
                    {
                        var readHoldingRegistersRequest = request as ModbusReadHoldingRegistersRequest;
                        if (readHoldingRegistersRequest != null)
                        {
                            startAddress = readHoldingRegistersRequest.StartAddress;
                            endAddress = (ushort)(startAddress + readHoldingRegistersRequest.Quantity - 1);
                        }
                    }
                    else
                    {
                        if (modbusService == ModbusServiceEnum.ReadInputRegisters)
                        {
                            var readInputRegistersRequest = request as ModbusReadInputRegistersRequest;
                            if (readInputRegistersRequest != null)
                            {
                                startAddress = readInputRegistersRequest.StartAddress;
                                endAddress = (ushort)(startAddress + readInputRegistersRequest.Quantity - 1);
                            }
                        }
                        else
                        {
                            if (modbusService == ModbusServiceEnum.WriteSingleCoil)
                            {
                                var writeSingleCoilRequest = request as ModbusWriteSingleCoilRequest;
                                if (writeSingleCoilRequest != null)
                                {
                                    startAddress = writeSingleCoilRequest.OutputAddress;
                                    endAddress = startAddress;
                                }
                            }
                            else
                            {
                                if (modbusService == ModbusServiceEnum.WriteSingleRegister)
                                {
                                    var writtenSingleRegisterRequest = request as ModbusWriteSingleRegisterRequest;
                                    if (writtenSingleRegisterRequest != null)
                                    {
                                        startAddress = writtenSingleRegisterRequest.OutputAddress;
                                        endAddress = startAddress;
                                    }
                                }
                                else
                                {
                                    if (modbusService == ModbusServiceEnum.WriteMultipleCoils)
                                    {
                                        var writeMultiCoilsRequest = request as ModbusWriteMultipleCoilsRequest;
                                        if (writeMultiCoilsRequest != null)
                                        {
                                            startAddress = writeMultiCoilsRequest.OutputAddress;
                                            // Write-multiple-coils counts the coil values in the
                                            // request rather than a Quantity field; three values
                                            // at address 10 give 10 to 12.
                                            endAddress = (ushort)(startAddress + writeMultiCoilsRequest.MultipleCoilValues.Count - 1);
                                        }
                                    }
                                    else
                                    {
                                        if (modbusService == ModbusServiceEnum.WriteMultipleRegisters)
                                        {
                                            var writeMultiRegistersRequest = request as ModbusWriteMultipleRegistersRequest;
                                            if (writeMultiRegistersRequest != null)
                                            {
                                                startAddress = writeMultiRegistersRequest.OutputAddress;
                                                // Likewise, the register count comes from the length
                                                // of RegisterValues.
                                                endAddress = (ushort)(startAddress + writeMultiRegistersRequest.RegisterValues.Length - 1);
                                            }
                                        }
                                        else
                                        {
                                            if (modbusService == ModbusServiceEnum.MaskWriteRegister)
                                            {
                                                var maskWriteRegisterRequest = request as ModbusMaskWriteRegisterRequest;
                                                if (maskWriteRegisterRequest != null)
                                                {
                                                    startAddress = maskWriteRegisterRequest.ReferenceAddress;
                                                    endAddress = startAddress;
                                                }
                                            }
                                            else
                                            {
                                                // Any other service throws BusMappingException and
                                                // aborts mapping for this response.
                                                throw new BusMappingException(string.Format("Don't support Modbus Service: {0}", modbusService.ToString()));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return new ModbusAddressRange(startAddress, endAddress);
        }

        /// <summary>
        /// Keeps mappings whose type suits the service and whose address lies in the range, both
        /// ends included, preserving input order in a new list.
        /// </summary>
        private IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(ModbusServiceEnum modbusService, ModbusAddressRange modbusAddressRange, IEnumerable<ModbusParameterMappingBase> parameterMappings)
        {
            var results = new List<ModbusParameterMappingBase>();

            foreach (var parameterMapping in parameterMappings)
            {
                // IsTargetParameterMapping can throw for unsupported services, but GetAddressRange
                // has already rejected those, so here it only filters by type.
                if (IsTargetParameterMapping(parameterMapping, modbusService) && parameterMapping.Address >= modbusAddressRange.StartAddress && parameterMapping.Address <= modbusAddressRange.EndAddress)
                {
                    results.Add(parameterMapping);
                }
            }

            return results;
        }

        /// <summary>
        /// Pairs each service with the mapping family it addresses. Coil services go with coil
        /// mappings, discrete inputs with discrete-input mappings, holding-register services
        /// including MaskWriteRegister with holding-register mappings, and input registers with
        /// input-register mappings. A mismatched type breaks out of the switch and returns false.
        /// </summary>
        private bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping, ModbusServiceEnum modbusService)
        {
            switch (modbusService)
            {
                case ModbusServiceEnum.ReadCoils:
                case ModbusServiceEnum.WriteSingleCoil:
                case ModbusServiceEnum.WriteMultipleCoils:
                    {
                        if (parameterMapping is CoilParameterMapping)
                        {
                            return true;
                        }

                        break;
                    }
                case ModbusServiceEnum.ReadDiscreteInputs:
                    {
                        if (parameterMapping is DiscreteInputParameterMapping)
                        {
                            return true;
                        }

                        break;
                    }
                case ModbusServiceEnum.ReadHoldingRegisters:
                case ModbusServiceEnum.WriteSingleRegister:
                case ModbusServiceEnum.WriteMultipleRegisters:
                case ModbusServiceEnum.MaskWriteRegister:
                    {
                        if (parameterMapping is HoldingRegisterParameterMappingBase)
                        {
                            return true;
                        }

                        break;
                    }
                case ModbusServiceEnum.ReadInputRegisters:
                    {
                        if (parameterMapping is InputRegisterParameterMappingBase)
                        {
                            return true;
                        }

                        break;
                    }
                default:
                    {
                        // Same unsupported-service rule as GetAddressRange.
                        throw new BusMappingException(string.Format("Don't support Modbus Service: {0}", modbusService.ToString()));
                    }
            }

            return false;
        }

        /// <summary>
        /// Produces four lines: a fixed heading, then the service name and the exception code each
        /// appended directly after a fixed key with no separator, then a closing fixed line with no
        /// trailing newline. AppendLine uses Environment.NewLine, so the separators depend on the
        /// platform.
        /// </summary>
        private string FormatErrorMessage(ModbusExceptionResponse exceptionResponse)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ModbusServiceError");
            sb.AppendLine("ModbusServiceCode" + exceptionResponse.ModbusService.ToString());
            sb.AppendLine("ModbusErrorCode" + exceptionResponse.ModbusExceptionCode.ToString());
            sb.Append("ReferToModbusSpecification");

            return sb.ToString();
        }
    }
}
