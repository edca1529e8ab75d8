namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
extern alias fdt;
using fdt::Fdt.Communication;
using fdt::Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Communication.Modbus.Resources;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Utils;
using System;
using System.Collections.Generic;

/// <summary>
/// Class defines the modbus transaction response mapper base class.
/// </summary>
/// <typeparam name="TResponseDataType">
/// Indicates the data type of the modbus response.
/// </typeparam>
/// <typeparam name="TResponseType">
/// Indicates the type of the modbus response.
/// </typeparam>
internal abstract class ModbusReadResponseMapperBase<TResponseDataType, TResponseType> :
    IModbusTransactionResponseMapper
    where TResponseDataType: class
    where TResponseType: ModbusTransactionResponse
{
    /// <summary>
    /// Busmapping job state accessor.
    /// </summary>
    private readonly IModbusBusMappingJobStateAccessor _busMappingJobStateAccessor;

    /// <summary>
    /// Busmapping logger.
    /// </summary>
    private readonly IBusMappingLogger _busMappingLogger;

    /// <summary>
    /// Next modbus transaction response mapper.
    /// </summary>
    private readonly IModbusTransactionResponseMapper _nextMapper;

    /// <summary>
    /// Initializes a new instance of the ModbusReadResponseMapperBase class.
    /// </summary>
    /// <param name="busMappingJobStateAccessor">BusMapping job state accessor.</param>
    /// <param name="busMappingLogger">Busmapping logger.</param>
    /// <param name="nextMapper">Next modbus transaction response mapper.</param>
    protected ModbusReadResponseMapperBase(
        IModbusBusMappingJobStateAccessor busMappingJobStateAccessor,
        IBusMappingLogger busMappingLogger,
        IModbusTransactionResponseMapper nextMapper)
    {
        // The job state accessor is used on every mapped parameter and must not be null; the
        // logger and next mapper are not checked here, and a null next mapper ends the chain.
        if (busMappingJobStateAccessor == null)
        {
            throw new ArgumentNullException("busMappingJobStateAccessor");
        }

        _busMappingJobStateAccessor = busMappingJobStateAccessor;
        _busMappingLogger = busMappingLogger;
        _nextMapper = nextMapper;
    }

    /// <summary>
    /// Maps the response data to the relevant parameters.
    /// </summary>
    /// <param name="response">The response message.</param>
    /// <param name="requests">The request which is mapped to the response message</param>
    /// <param name="parameterMappings">
    /// The collection of parameter mappings belonging to the request.
    /// </param>
    /// <param name="parameterAccess">
    /// Provides the methods to access the parameters.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// parameter <paramref name="response"/> can't be null.
    /// parameter <paramref name="requests"/> can't be null. 
    /// parameter <paramref name="parameterMappings"/> can't be null.
    /// parameter <paramref name="parameterAccess"/> can't be null.
    /// </exception>
    public void MapToParameters(TransactionResponse response,
        IEnumerable<TransactionRequest> requests,
        IEnumerable<ModbusParameterMappingBase> parameterMappings,
        IParameterAccess parameterAccess)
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

        // Responses of another type are handed down the chain; if no mapper takes them, they are
        // dropped without error.
        if (this.IsTargetResponse(response))
        {
            var errorInformation = response.ErrorInformation;
            // A response whose Id matches no request throws here, before any parameter is touched.
            var correspondingRequest = this.FindCorrespondingRequest(response.Id, requests);
            var modbusReadResponseRange = this.GetAddressRange(correspondingRequest);
            // Only mappings of this mapper's kind inside the requested address range take part in
            // the result.
            var correspondingParameterMappings = this.FindCorrespondingParameterMappings(
                modbusReadResponseRange, parameterMappings);
            if (errorInformation == null)
            {
                // Response data is read only on success, since an error response may carry no
                // values.
                ModbusReadResponseData<TResponseDataType> responseData =
                    this.GetResponseData(response);

                foreach (var parameterMapping in correspondingParameterMappings)
                {
                    //Maps the response to the parameter only when the parameter can
                    //be mapped.
                    if (_busMappingJobStateAccessor.CanBeMapped(parameterMapping.ParameterId))
                    {
                        // A failure on one parameter marks only that parameter and its dependents,
                        // and the rest of the response is still mapped.
                        try
                        {
                            MapToParameter(responseData.ResponseData,
                                modbusReadResponseRange.StartAddress,
                                parameterMapping, parameterAccess);
                        }
                        catch (Exception exception)
                        {
                            string errorMessage =
                                TextResources.FailedToAnalyzeResponse;
                            parameterMapping.SetErrorInfo(errorMessage, parameterAccess);
                            _busMappingJobStateAccessor.SetDependentParametersToInsecureState(
                                parameterMapping.ParameterId, errorMessage);
                            // The exception is logged and not rethrown.
                            _busMappingLogger.LogError(exception);
                        }
                    }
                }
            }
            else
            {
                // On a communication error every matching parameter gets the same error message,
                // derived from the response's error information.
                foreach (var parameterMapping in correspondingParameterMappings)
                {
                    //Set error info on the parameter only when the parameter can be mapped
                    if (_busMappingJobStateAccessor.CanBeMapped(parameterMapping.ParameterId))
                    {
                        string message = CommunicationErrorMessageCreator.GetErrorMessage(errorInformation);
                        parameterMapping.SetErrorInfo(message, parameterAccess);
                        _busMappingJobStateAccessor.SetDependentParametersToInsecureState(
                            parameterMapping.ParameterId, message);
                    }
                }
            }
        }
        else if (_nextMapper != null)
        {
            _nextMapper.MapToParameters(response, requests, parameterMappings,
                parameterAccess);
        }
    }

    /// <summary>
    /// Gets the modbus read response data.
    /// </summary>
    /// <param name="response">Transaction response.</param>
    /// <returns>
    /// The modbus read response data.
    /// </returns>
    protected abstract ModbusReadResponseData<TResponseDataType> GetResponseData(
        TransactionResponse response);

    /// <summary>
    /// Gets the address range of the modbus request.
    /// </summary>
    /// <param name="request">Transaction request.</param>
    /// <returns>
    /// Address range of the modbus request.
    /// </returns>
    protected abstract ModbusAddressRange GetAddressRange(TransactionRequest request);

    /// <summary>
    /// Judges if the parameterMapping is corresponding parameter mapping.
    /// </summary>
    /// <param name="parameterMapping">The parameter mapping of the parameter.</param>
    /// <returns>True means the parameterMapping is corresponding parameter mapping.
    /// Otherwise return false.</returns>
    protected abstract bool IsTargetParameterMapping(
        ModbusParameterMappingBase parameterMapping);

    /// <summary>
    /// Maps the raw data value to the parameter.
    /// </summary>
    /// <param name="rawData">
    /// The raw data of a modbus read response.
    /// </param>
    /// <param name="startAddress">
    /// The start address of the original modbus transaction request.
    /// </param>
    /// <param name="parameterMapping">
    /// Indicates the corresponding parameter mapping.
    /// </param>
    /// <param name="parameterAccess">
    /// Provides the methods to access the parameters.
    /// </param>
    protected abstract void MapToParameter(TResponseDataType rawData,
        int startAddress,
        ModbusParameterMappingBase parameterMapping,
        IParameterAccess parameterAccess);

    /// <summary>
    /// Find out the corresponding TransactionRequest.
    /// </summary>
    /// <param name="transactionId">
    /// Transaction Id of the corresponding TransactionRequest.
    /// </param>
    /// <param name="requests">
    /// The TransactionRequest that is corrsponding response message.
    /// </param>
    /// <returns>
    /// The TransactionRequest corresponding to response message.
    /// </returns>
    protected TransactionRequest FindCorrespondingRequest(string transactionId,
        IEnumerable<TransactionRequest> requests)
    {
        // The first request with a matching Id is used; later duplicates are ignored.
        foreach (TransactionRequest request in requests)
        {
            if (request.Id == transactionId)
            {
                return request;
            }
        }

        throw new BusMappingException(
            string.Format(
                "Can't find corresponding TransactionRequest '{0}'.",
                transactionId));
    }

    /// <summary>
    /// Finds out the corresponding parameter mappings.
    /// </summary>
    /// <param name="modbusAddressRange">
    /// The address range of the original modbus transaction request.
    /// </param>
    /// <param name="parameterMappings">
    /// The parameter mapping collection to find from.
    /// </param>
    /// <returns>
    /// Parameter mappings corresponding to the modbus transaction request.
    /// </returns>
    protected IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(
        ModbusAddressRange modbusAddressRange,
        IEnumerable<ModbusParameterMappingBase> parameterMappings)
    {
        List<ModbusParameterMappingBase> targetCollection =
            new List<ModbusParameterMappingBase>();
        foreach (var parameterMapping in parameterMappings)
        {
            // Both range bounds are inclusive, matching the start and end addresses of
            // ModbusAddressRange.
            if (this.IsTargetParameterMapping(parameterMapping) &&
                parameterMapping.Address >= modbusAddressRange.StartAddress &&
                parameterMapping.Address <= modbusAddressRange.EndAddress)
            {
                targetCollection.Add(parameterMapping);
            }
        }
        return targetCollection;
    }

    /// <summary>
    /// Judges if the response object is the target response object.
    /// </summary>
    /// <param name="response">The response object.</param>
    /// <returns>True means the response object is the target response object;
    /// otherwise false.</returns>
    private bool IsTargetResponse(
        TransactionResponse response)
    {
        if (response is TResponseType)
        {
            return true;
        }
        return false;
    }
}
}
