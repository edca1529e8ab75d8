namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
extern alias fdt;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Responsible for mapping Modbus Read Discrete Inputs response to the relevant parameters.
/// </summary>
internal sealed class ReadDiscreteInputsResponseMapper : ReadIoResponseMapper<fdt::Fdt.Communication.Modbus.ModbusReadDiscreteInputsResponse>
{
    /// <summary>
    /// Initializes a new instance of the ReadDiscreteInputsResponseMapper class.
    /// </summary>
    /// <param name="busMappingJobStateAccessor">BusMapping job state accessor.</param>
    /// <param name="busMappingLogger">BusMapping logger.</param>
    /// <param name="nextMapper">Next modbus transaction response mapper.</param>
    public ReadDiscreteInputsResponseMapper(
        IModbusBusMappingJobStateAccessor busMappingJobStateAccessor,
        IBusMappingLogger busMappingLogger,
        IModbusTransactionResponseMapper nextMapper)
        : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
    {
    }

    /// <summary>
    /// Gets the read request response data.
    /// </summary>
    /// <param name="response">Transaction response.</param>
    /// <returns>The read request response data.</returns>
    /// <exception cref="ArgumentException">
    /// Invalid response type. The response type should be ModbusReadDiscreteInputResponse.
    /// </exception>
    protected override ModbusReadResponseData<BitArray> GetResponseData(fdt::Fdt.Communication.TransactionResponse response)
    {
        fdt::Fdt.Communication.Modbus.ModbusReadDiscreteInputsResponse modbusReadDiscreteInputResponse =
            response as fdt::Fdt.Communication.Modbus.ModbusReadDiscreteInputsResponse;

        // Only discrete-input responses reach here through the chain; any other type is rejected.
        if (null == modbusReadDiscreteInputResponse)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Invalid response type, the response type should be ModbusReadDiscreteInputsResponse."),
                "response");
        }

        string transactionId = modbusReadDiscreteInputResponse.Id;
        BitArray discreteInputsStatus = modbusReadDiscreteInputResponse.DiscreteInputsStatus;
        return new ModbusReadResponseData<BitArray>(transactionId, discreteInputsStatus);
    }

    /// <summary>
    /// Gets the address range of the modbus request.
    /// </summary>
    /// <param name="request">Transaction request.</param>
    /// <returns>The address range of the modbus request.</returns>
    /// <exception cref="ArgumentException">
    /// Invalid request type. The request type should be ModbusReadDiscreteInputRequest.
    /// </exception>
    protected override ModbusAddressRange GetAddressRange(fdt::Fdt.Communication.TransactionRequest request)
    {
        fdt::Fdt.Communication.Modbus.ModbusReadDiscreteInputsRequest modbusReadDiscreteInputRequest =
            request as fdt::Fdt.Communication.Modbus.ModbusReadDiscreteInputsRequest;

        if (null == modbusReadDiscreteInputRequest)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Invalid request type, the request type should be ModbusReadDiscreteInputsRequest."),
                "request");
        }

        //Get the start address and end address from modbus request
        ushort startAddress = modbusReadDiscreteInputRequest.StartAddress;
        
        // Int arithmetic avoids ushort overflow; start 0 and quantity 16 give end 15.
        int intEndAddress = startAddress + modbusReadDiscreteInputRequest.Quantity - 1;
        // The cast wraps past 65535, and a wrapped end smaller than the start is rejected by
        // ModbusAddressRange.
        ushort endAddress = (ushort)intEndAddress;

        return new ModbusAddressRange(startAddress, endAddress);
    }

    /// <summary>
    /// Judges if the parameterMapping is corresponding parameter mapping.
    /// </summary>
    /// <param name="parameterMapping">The parameter mapping of the parameter.</param>
    /// <returns>True means the parameterMapping is corresponding parameter mapping. Otherwise return false.</returns>
    protected override bool IsTargetParameterMapping(
        ModbusParameterMappingBase parameterMapping)
    {
        // Coil mappings at the same addresses are excluded, so each mapping kind is filled only
        // from its own response type.
        if (parameterMapping is DiscreteInputParameterMapping)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets parameter value to the according parameter of parameter mapping.
    /// </summary>
    /// <param name="value">The value of the parameter.</param>
    /// <param name="parameterMapping">The parameter mapping corresponding to the parameter to be set.</param>
    /// <param name="parameterAccess">Provides the methods to access the parameters.</param>
    /// <exception cref="BusMappingException">
    /// parameter mapping isn't compatible with parameter response type, the parameter mapping should be discrete input parameter mapping.
    /// </exception>
    protected override void SetParameterValue(bool value, ModbusParameterMappingBase parameterMapping,
        IParameterAccess parameterAccess)
    {
        DiscreteInputParameterMapping discreteInputParameterMapping = parameterMapping as DiscreteInputParameterMapping;
        // Reached only if the type filter above and this cast disagree; the exception names the
        // expected type.
        if (discreteInputParameterMapping == null)
        {
            //if parameter mapping is read discrete input mapping, the transaction respinse type
            //should be read discrete input response type.
            throw new BusMappingException(string.Format(
                CultureInfo.InvariantCulture,
                "The parameter mapping of parameter {0} isn't compatible with the transaction response type, the parameter mapping should be type {1}",
                parameterMapping.ParameterId,
                typeof(DiscreteInputParameterMapping).AssemblyQualifiedName));
        }

        // The input state is written as a bool through the mapping's own setter.
        discreteInputParameterMapping.SetValue(value, parameterAccess);
    }
}
}
