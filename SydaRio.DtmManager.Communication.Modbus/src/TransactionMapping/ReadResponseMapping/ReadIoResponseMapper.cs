namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
extern alias fdt;
using fdt::Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

/// <summary>
/// Class defines the io response mapper base class.
/// </summary>
/// <typeparam name="TResponseType">
/// Indicates the type of the modbus response.
/// </typeparam>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
internal abstract class
    ReadIoResponseMapper<TResponseType> :
    ModbusReadResponseMapperBase<BitArray, TResponseType>
    where TResponseType : ModbusTransactionResponse
{
    /// <summary>
    /// Initializes a new instance of the ReadIoResponseMapper class.
    /// </summary>
    /// <param name="busMappingJobStateAccessor">BusMapping job state accessor.</param>
    /// <param name="busMappingLogger">BusMapping logger.</param>
    /// <param name="nextMapper">Next modbus transaction response mapper.</param>
    protected ReadIoResponseMapper(
       IModbusBusMappingJobStateAccessor busMappingJobStateAccessor,
       IBusMappingLogger busMappingLogger,
       IModbusTransactionResponseMapper nextMapper)
        : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
    {
    }

    /// <summary>
    /// Maps the raw data value to the parameter.
    /// </summary>
    /// <param name="rawData">The raw data of a modbus read response.</param>
    /// <param name="startAddress">The start address of the original modbus transacion request.</param>
    /// <param name="parameterMapping">The modbus parameter mapping.</param>
    /// <param name="parameterAccess">Provide the method to access the parameter.</param>
    protected sealed override void MapToParameter(
        BitArray rawData,
        int startAddress,
        ModbusParameterMappingBase parameterMapping,
        IParameterAccess parameterAccess)
    {
        // The bit index is relative to the request's start address; for example address 105 in a
        // read starting at 100 reads bit 5.
        int parameterOffset = parameterMapping.Address - startAddress;

        // A mapping below the start address cannot be in the response; an offset past the end is
        // left to the BitArray indexer to reject.
        if (parameterOffset < 0)
        {
            throw new BusMappingException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "The response rawData doesn't contain the value of parameter {0}.",
                    parameterMapping.ParameterId));
        }

        // The element type guarantees a single bit per parameter; BitLength and BitPosition play
        // no part here.
        bool value = rawData[parameterOffset];

        this.SetParameterValue(value, parameterMapping, parameterAccess);
    }

    /// <summary>
    /// Sets parameter value to the according parameter of parameter mapping.
    /// </summary>
    /// <param name="value">The value of the parameter.</param>
    /// <param name="parameterMapping">
    /// The parameter mapping corresponding to the parameter to be set.
    /// </param>
    /// <param name="parameterAccess">Provides the methods to access the parameters.</param>
    protected abstract void SetParameterValue(
        bool value,
        ModbusParameterMappingBase parameterMapping,
        IParameterAccess parameterAccess);
}
}
