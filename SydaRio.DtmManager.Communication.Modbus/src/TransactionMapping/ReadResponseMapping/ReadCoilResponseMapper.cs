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
    /// Responsible for mapping modbus read coil response to the relevant parameters.
    /// </summary>
    internal sealed class ReadCoilResponseMapper :
        ReadIoResponseMapper<fdt::Fdt.Communication.Modbus.ModbusReadCoilsResponse>
    {
        /// <summary>
        /// Initializes a new instance of the ReadCoilResponseMapper class.
        /// </summary>
        /// <param name="busMappingJobStateAccessor">BusMapping job state accessor.</param>
        /// <param name="busMappingLogger">BusMapping logger.</param>
        /// <param name="nextMapper">Next modbus transaction response mapper.</param>
        public ReadCoilResponseMapper(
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
        /// Invalid response type, the response type should be ModbusReadCoilResponse.
        /// </exception>
        protected override ModbusReadResponseData<BitArray> GetResponseData(
            fdt::Fdt.Communication.TransactionResponse response)
        {
            // A mapper reached with another response type throws rather than mapping wrong data.
            fdt::Fdt.Communication.Modbus.ModbusReadCoilsResponse modbusReadCoilResponse =
                response as fdt::Fdt.Communication.Modbus.ModbusReadCoilsResponse;
            if (modbusReadCoilResponse == null)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid response type, the response type should be ModbusReadCoilResponse."),
                        "response");
            }
            string transactionId = modbusReadCoilResponse.Id;
            BitArray multiCoilValues = modbusReadCoilResponse.MultipleCoilValues;
            return new ModbusReadResponseData<BitArray>(transactionId, multiCoilValues);
        }

        /// <summary>
        /// Gets the address range of the modbus request.
        /// </summary>
        /// <param name="request">Transaction request.</param>
        /// <returns>The address range of the modbus request.</returns>
        /// <exception cref="ArgumentException">
        /// Invalid request type, the request type should be ModbusReadCoilRequest.
        /// </exception>
        protected override ModbusAddressRange GetAddressRange(
            fdt::Fdt.Communication.TransactionRequest request)
        {
            fdt::Fdt.Communication.Modbus.ModbusReadCoilsRequest modbusReadCoilRequest =
                request as fdt::Fdt.Communication.Modbus.ModbusReadCoilsRequest;
            if (modbusReadCoilRequest == null)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Invalid request type, the request type should be ModbusReadCoilRequest."),
                        "request");
            }
            //gets the start address and end address from modbus request.
            ushort startAddress = modbusReadCoilRequest.StartAddress;
            // Computed in int because the sum can exceed ushort; for example start 100 and
            // quantity 8 give end 107.
            int intEndAddress = startAddress + modbusReadCoilRequest.Quantity - 1;
            // The cast wraps when start plus quantity goes past 65536, and a wrapped end below the
            // start throws in ModbusAddressRange.
            ushort endAddress = (ushort)intEndAddress;
            return new ModbusAddressRange(startAddress, endAddress);
        }

        /// <summary>
        /// Judges if the parameterMapping is corresponding parameter mapping.
        /// </summary>
        /// <param name="parameterMapping">The parameter mapping of the parameter.</param>
        /// <returns>True means the parameterMapping is corresponding parameter mapping.
        /// Otherwise return false.</returns>
        protected override bool IsTargetParameterMapping(
            ModbusParameterMappingBase parameterMapping)
        {
            // Only coil mappings are considered, so discrete-input mappings at the same addresses
            // are left to their own mapper.
            if (parameterMapping is CoilParameterMapping)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets parameter value to the according parameter of parameter mapping.
        /// </summary>
        /// <param name="value">The value of the parameter.</param>
        /// <param name="parameterMapping">
        /// The parameter mapping corresponding to the parameter to be set.
        /// </param>
        /// <param name="parameterAccess">
        /// Provides the methods to access the parameters.
        /// </param>
        /// <exception cref="BusMappingException">
        /// parameter mapping isn't compatible with parameter response type,
        /// the parameter mapping should be coil parameter mapping.
        /// </exception>
        protected override void SetParameterValue(
            bool value,
            ModbusParameterMappingBase parameterMapping,
            IParameterAccess parameterAccess)
        {
            var coilParameterMapping = parameterMapping as CoilParameterMapping;
            // The mapping list passed in is filtered by IsTargetParameterMapping, so this error
            // only occurs if that filter and this cast stop agreeing.
            if (coilParameterMapping == null)
            {
                //if parameter mapping is read coil mapping, the transaction respinse type
                //should be read coil response type.
                throw new BusMappingException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                        "The parameter mapping of parameter {0} isn't compatible " +
                        "with the transaction response type, the parameter mapping " +
                        "should be type {1}",
                        parameterMapping.ParameterId,
                        typeof(CoilParameterMapping).AssemblyQualifiedName));
            }
            // The coil state is written as a bool through the mapping's own setter.
            coilParameterMapping.SetValue(value, parameterAccess);
        }
    }
}
