/*
 * Shared base for read-response mappers in the same chain as the exception mapper. MapToParameters
 * claims a response via IsTargetResponse, finds its request by Id, and asks the subclass for the
 * address range and for which mapping types it serves. With no communication error, the subclass
 * decodes the response data and writes each in-range mapping, and a failure on one mapping becomes
 * an error on that mapping alone. With a communication error, every selected mapping gets the
 * error text instead. Unclaimed responses go to the next mapper, if any.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brasatra.MpcSpecific.Dtm.Mappings;
    using Brasatra.MpcSpecific.Dtm.TransactionCreation;
    using Fdt.Communication;
    using Fdt.Communication.Modbus;

    using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
    using SydaRio.DtmManager.Communication.BusMapping.Logging;
    using SydaRio.DtmManager.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using SydaRio.DtmManager.Utils;

    internal abstract class ModbusReadResponseMapperBase<TResponseDataType, TResponseType> : IModbusTransactionResponseMapper
        where TResponseDataType : class
        where TResponseType : ModbusTransactionResponse
    {
        /// <summary>
        /// Gate for CanBeMapped and the target for insecure dependent parameters.
        /// </summary>
        private readonly IModbusBusMappingJobStateAccessor _busMappingJobStateAccessor;

        /// <summary>
        /// Receives exceptions thrown while decoding a single parameter.
        /// </summary>
        private readonly IBusMappingLogger _busMappingLogger;

        /// <summary>
        /// Next mapper in the chain; null ends the chain.
        /// </summary>
        private readonly IModbusTransactionResponseMapper _nextMapper;

        protected ModbusReadResponseMapperBase(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper)
        {
            if (busMappingJobStateAccessor == null)
            {
                throw new ArgumentNullException("busMappingJobStateAccessor");
            }

            _busMappingJobStateAccessor = busMappingJobStateAccessor;
            _busMappingLogger = busMappingLogger;
            _nextMapper = nextMapper;
        }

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

            if (IsTargetResponse(response))
            {
                var communicationError = response.ErrorInformation;
                // The request lookup and range run before the error check, so a missing request or
                // an unexpected request type throws even for a response that only carries a
                // communication error.
                var request = FindCorrespondingRequest(response.Id, requests);
                var modbusAddressRange = GetAddressRange(request);
                var targetParameterMappings = FindCorrespondingParameterMappings(modbusAddressRange, parameterMappings);
                if (communicationError == null)
                {
                    // Decoded once per response and shared by all mappings; exceptions here are
                    // outside the per-mapping catch and propagate to the caller.
                    var responseData = GetResponseData(response);
                    foreach (var parameterMapping in targetParameterMappings)
                    {
                        if (_busMappingJobStateAccessor.CanBeMapped(parameterMapping.ParameterId))
                        {
                            // Catches any exception, including index errors from reading past the
                            // end of the data, so the remaining mappings are still processed.
                            try
                            {
                                MapToParameter(responseData.ResponseData, modbusAddressRange.StartAddress, parameterMapping, parameterAccess);
                            }
                            catch (Exception ex)
                            {
                                const string ErrorCode = "FailedToAnalyzeResponse";
                                parameterMapping.SetErrorInfo(ErrorCode, parameterAccess);
                                _busMappingJobStateAccessor.SetDependentParametersToInsecureState(parameterMapping.ParameterId, ErrorCode);
                                _busMappingLogger.LogError(ex);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var parameterMapping in targetParameterMappings)
                    {
                        if (_busMappingJobStateAccessor.CanBeMapped(parameterMapping.ParameterId))
                        {
                            // The message comes from CommunicationErrorMessageCreator and is the
                            // same for each mapping of this response.
                            var errorCode = CommunicationErrorMessageCreator.GetErrorMessage(communicationError);
                            parameterMapping.SetErrorInfo(errorCode, parameterAccess);
                            _busMappingJobStateAccessor.SetDependentParametersToInsecureState(parameterMapping.ParameterId, errorCode);
                        }
                    }
                }
            }
            else
            {
                if (_nextMapper != null)
                {
                    _nextMapper.MapToParameters(response, requests, parameterMappings, parameterAccess);
                }
            }
        }

        protected TransactionRequest FindCorrespondingRequest(string transactionId, IEnumerable<TransactionRequest> requests)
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
        /// Mappings of type CoefficientsParameterMapping&lt;float&gt; match only when their address
        /// equals the range start, while all other mappings match anywhere in the inclusive range.
        /// For a range 0 to 31, such a coefficient mapping at address 5 is dropped, while any other
        /// target mapping at 5 is kept.
        /// </summary>
        protected IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(ModbusAddressRange modbusAddressRange, IEnumerable<ModbusParameterMappingBase> parameterMappings)
        {
            var results = new List<ModbusParameterMappingBase>();
            foreach (var parameterMapping in parameterMappings)
            {
                if (parameterMapping is CoefficientsParameterMapping<float>)
                {
                    if (IsTargetParameterMapping(parameterMapping) && parameterMapping.Address == modbusAddressRange.StartAddress)
                    {
                        results.Add(parameterMapping);
                    }
                }
                else
                {
                    if (IsTargetParameterMapping(parameterMapping) && parameterMapping.Address >= modbusAddressRange.StartAddress && parameterMapping.Address <= modbusAddressRange.EndAddress)
                    {
                        results.Add(parameterMapping);
                    }
                }
            }

            return results;
        }

        protected abstract ModbusReadResponseData<TResponseDataType> GetResponseData(TransactionResponse response);
        
        protected abstract ModbusAddressRange GetAddressRange(TransactionRequest request);

        protected abstract bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping);
        
        /// <summary>
        /// startAddress is the range start from GetAddressRange; each subclass decides how to use
        /// it.
        /// </summary>
        protected abstract void MapToParameter(TResponseDataType rawData, int startAddress, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess);

        /// <summary>
        /// For MpcReadCoefficientResponseMapper, a ModbusPrivateResponse is claimed only when its
        /// first byte is 100. Every other case is a plain type test against TResponseType. A
        /// private response that the coefficient mapper rejects is not tested against
        /// TResponseType.
        /// </summary>
        private bool IsTargetResponse(TransactionResponse response)
        {
            if (response is ModbusPrivateResponse && this is MpcReadCoefficientResponseMapper)
            {
                // A missing or empty PrivateResponse is not claimed and is passed on.
                var privateResponse = (response as ModbusPrivateResponse).PrivateResponse;
                if (privateResponse != null && privateResponse.FirstOrDefault() == 100)
                {
                    return true;
                }
            }
            else
            {
                if (response is TResponseType)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
