/*
 * Handles Modbus write responses as one link in a chain of mappers. MapToParameters first checks
 * whether this mapper claims the response. If so, it finds the request with the response's Id,
 * asks the subclass for the address range that request wrote, and picks the subclass's kind of
 * parameter mapping inside that range. When the response carries an error, the error message is
 * set on each of those mappings. Unclaimed responses go to the next mapper, or are dropped if
 * there is none.
 */
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Utils;
using System;
using System.Collections.Generic;

namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping
{
    internal abstract class ModbusWriteResponseMapperBase<TResponseType> : IModbusTransactionResponseMapper where TResponseType : ModbusTransactionResponse
    {
        /// <summary>
        /// May be null, which ends the chain at this mapper.
        /// </summary>
        private readonly IModbusTransactionResponseMapper _nextMapper;

        protected ModbusWriteResponseMapperBase(IModbusTransactionResponseMapper nextMapper)
        {
            _nextMapper = nextMapper;
        }

        protected abstract ModbusAddressRange GetAddressRange(TransactionRequest request);

        protected abstract bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping);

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
                CommunicationError communicationError = response.ErrorInformation;

                // Throws BusMappingException when no request has the response's Id, so every
                // claimed response needs its request in requests.
                TransactionRequest transactionRequest = FindCorrespondingRequest(response.Id, requests);

                var modbusAddressRange = GetAddressRange(transactionRequest);

                var targetParameterMappings = FindCorrespondingParameterMappings(modbusAddressRange, parameterMappings);

                foreach (var parameterMapping in targetParameterMappings)
                {
                    // Without an error the selected mappings are left untouched; this path only
                    // records failures on parameters.
                    if (communicationError != null)
                    {
                        string errorMessage = CommunicationErrorMessageCreator.GetErrorMessage(communicationError);
                        parameterMapping.SetErrorInfo(errorMessage, parameterAccess);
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
            foreach (TransactionRequest request in requests)
            {
                if (request.Id == transactionId)
                {
                    return request;
                }
            }

            throw new BusMappingException(string.Format("Can't find corresponding TransactionRequest '{0}'.", transactionId));
        }

        protected IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(ModbusAddressRange modbusAddressRange, IEnumerable<ModbusParameterMappingBase> parameterMappings)
        {
            var correspondingParameterMappings = new List<ModbusParameterMappingBase>();

            foreach (ModbusParameterMappingBase parameterMapping in parameterMappings)
            {
                if (IsTargetParameterMapping(parameterMapping))
                {
                    // Both bounds are inclusive: range 100..102 takes mappings at 100, 101 and 102
                    // but not 103.
                    if (parameterMapping.Address >= modbusAddressRange.StartAddress && parameterMapping.Address <= modbusAddressRange.EndAddress)
                    {
                        correspondingParameterMappings.Add(parameterMapping);
                    }
                }
            }
            return correspondingParameterMappings;
        }

        private bool IsTargetResponse(TransactionResponse response)
        {
            // A ModbusPrivateResponse is claimed only by WriteCoefficientResponseMapper, and only
            // when its first byte is 101. For that mapper, any other private response returns
            // false without reaching the generic type test. Other mappers claim any response of
            // their TResponseType.
            if (response is ModbusPrivateResponse && this is WriteCoefficientResponseMapper)
            {
                // A missing or empty PrivateResponse is not claimed and is passed on.
                var privateResponse = ((ModbusPrivateResponse)response).PrivateResponse;
                if (privateResponse != null && privateResponse.Length > 0 && privateResponse[0] == 101)
                {
                    return true;
                }
            }
            else if (response is TResponseType)
            {
                return true;
            }

            return false;
        }
    }
}
