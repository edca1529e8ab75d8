using System.Collections.Generic;

using Fdt.Communication;
using Fdt.Communication.Modbus;

using JetBrains.Annotations;

using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Utils;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.WriteResponseMapping
{
    /// <summary>
    /// This is the internal component design for structural mechanism within MappingModule component, components design for MappingModule will be replaceable, to full fill other mapping logic. &lt;br&gt;
    /// This module is technical oriented. Modbus components and rtu-speicific definitions are separated and not directly related. You will find framework mechanisms referring to modbus message. &lt;br&gt;
    /// <br/>
    /// This module contains the classes about mapping transactions/parameters response.
    /// Every type of write response has a corresponded sub class.
    /// And every sub class is a composition node in design pattern of Chain-Of-Responsibility,
    /// which will iterate all the nodes in the chain to find the correct mapper to deal with the response.
    /// </summary>
    internal abstract class ModbusWriteResponseMapperBase<TResponseType> : IModbusTransactionResponseMapper where TResponseType : ModbusTransactionResponse
    {
        /// <summary>
        /// Null marks the end of the chain. A response that no mapper in the chain accepts is
        /// dropped without any error.
        /// </summary>
        private readonly IModbusTransactionResponseMapper _nextMapper;

        /// <summary>
        /// Returns the address range used by the specified request.
        /// </summary>
        protected abstract ModbusAddressRange GetAddressRange([NotNull] TransactionRequest request);

        /// <summary>
        /// Returns true if this mapping class maps the specified parameter mapping; otherwise false.
        /// </summary>
        protected abstract bool IsTargetParameterMapping([NotNull] ModbusParameterMappingBase parameterMapping);

        protected ModbusWriteResponseMapperBase(IModbusTransactionResponseMapper nextMapper)
        {
            _nextMapper = nextMapper;
        }

        #region IResponseMapping Members

        /// <summary>
        /// Only error information is written to the mapped parameters. A successful write response
        /// changes nothing here, because the value was already known when the request was sent.
        /// </summary>
        public void MapToParameters(
            [NotNull] TransactionResponse response,
            [NotNull] IEnumerable<TransactionRequest> requests,
            [NotNull] IEnumerable<ModbusParameterMappingBase> parameterMappings,
            [NotNull] IParameterAccess parameterAccess)
        {
            if (response == null)
            {
                throw new System.ArgumentNullException("response");
            }

            if (requests == null)
            {
                throw new System.ArgumentNullException("requests");
            }

            if (parameterMappings == null)
            {
                throw new System.ArgumentNullException("parameterMappings");
            }

            if (parameterAccess == null)
            {
                throw new System.ArgumentNullException("parameterAccess");
            }

            // The response type alone decides which mapper handles it. So two mappers for the same
            // response type would mean only the one nearer the head of the chain ever runs.
            if (IsTargetResponse(response))
            {
                // This step is to determine whether there's a currupted transaction.
                var responseErrorInformation = response.ErrorInformation;

                // The request is looked up even when the response carries no error. An unknown id
                // therefore throws BusMappingException on successful responses too.
                var currentRequest = FindCorrespondingRequest(response.Id, requests);

                var addressRange = GetAddressRange(currentRequest);

                var correspondingParameters = FindCorrespondingParameterMappings(addressRange, parameterMappings);

                foreach (var parameterMapping in correspondingParameters)
                {
                    // The check is inside the loop, so with no error information the loop runs but
                    // does nothing. Every parameter in the range gets the same message.
                    if (responseErrorInformation != null)
                    {
                        // There's error in the transaction.
                        var errorMessage = CommunicationErrorMessageCreator.GetErrorMessage(responseErrorInformation);
                        parameterMapping.SetErrorInfo(errorMessage, parameterAccess);
                    }
                }
            }
            else
            {
                // The current response mapper could not handle the response, ask next.
                if (_nextMapper != null)
                    _nextMapper.MapToParameters(response, requests, parameterMappings, parameterAccess);
            }
        }

        #endregion

        /// <summary>
        /// Returns the first request whose id matches. Ids are expected to be unique among the
        /// requests passed in.
        /// </summary>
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
        /// Both range ends are inclusive. A parameter is matched only by its start address, so one
        /// that starts before StartAddress but spans into the range is not flagged.
        /// </summary>
        protected IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(
            ModbusAddressRange modbusAddressRange,
            IEnumerable<ModbusParameterMappingBase> parameterMappings)
        {
            // A new list is built on each call, so the caller's sequence is enumerated exactly
            // once.
            var correspondingMapings = new List<ModbusParameterMappingBase>();
            foreach (var parameterMapping in parameterMappings)
            {
                if (IsTargetParameterMapping(parameterMapping))
                {
                    if (modbusAddressRange.StartAddress <= parameterMapping.Address &&
                        parameterMapping.Address <= modbusAddressRange.EndAddress)
                    {
                        correspondingMapings.Add(parameterMapping);
                    }
                }
            }
            return correspondingMapings;
        }

        private bool IsTargetResponse(TransactionResponse response)
        {
            return response is TResponseType;
        }
    }
}
