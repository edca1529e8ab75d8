/*
 * Maps replies to coefficient reads, which arrive as Modbus private responses, onto coefficient
 * parameter mappings. The base class routes a private response here when its first byte is 100. It
 * then calls GetAddressRange with the matching MpcModbusReadCoefficientRequest, and MapToParameter
 * with the register values that GetResponseData decodes. The register-count and extraction helpers
 * mirror those in ReadRegisterResponseMapper, but extraction always starts at index 0.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping
{
    using System;
    using System.Globalization;

    using Brasatra.MpcSpecific.Dtm.Mappings;
    using Brasatra.MpcSpecific.Dtm.TransactionCreation;
    using Fdt.Communication;
    using Fdt.Communication.Modbus;

    using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
    using SydaRio.DtmManager.Communication.BusMapping.Logging;
    using SydaRio.DtmManager.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Communication.Modbus.Utils;
    using SydaRio.DtmManager.Parameter.ParameterAccess;

    internal class MpcReadCoefficientResponseMapper : ModbusReadResponseMapperBase<ushort[], ModbusPrivateResponse>
    {
        public MpcReadCoefficientResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper)
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        {

        }

        /// <summary>
        /// Takes bytes 2 to 5 of the private response and swaps each pair, in the order 3, 2, 5, 4,
        /// before conversion. A private response shorter than six bytes throws
        /// IndexOutOfRangeException, which falls outside the base class's per-mapping catch.
        /// </summary>
        protected override ModbusReadResponseData<ushort[]> GetResponseData(TransactionResponse response)
        {
            var modbusPrivateResponse = response as ModbusPrivateResponse;
            if (modbusPrivateResponse == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid response type, the response type should be ModbusPrivateResponse."), "response");
            }

            var responseId = modbusPrivateResponse.Id;
            var privateResponse = modbusPrivateResponse.PrivateResponse;
            var responseData = DataTypeConverter.ConvertByteArrayToUshortArray(
                new byte[]
                    {
                        privateResponse[3],
                        privateResponse[2],
                        privateResponse[5],
                        privateResponse[4]
                    });

            return new ModbusReadResponseData<ushort[]>(responseId, responseData);
        }

        /// <summary>
        /// The start comes from Address rather than StartAddress, and the end is Quantity times 16
        /// minus one regardless of the start, so Quantity 2 gives an end of 31. Quantity 0 gives
        /// -1, which the ushort cast turns into 65535.
        /// </summary>
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var mpcModbusReadCoefficientRequest = request as MpcModbusReadCoefficientRequest;

            if (mpcModbusReadCoefficientRequest == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadsRequest."), "request");
            }

            var startAddress = mpcModbusReadCoefficientRequest.Address;
            var endAddress = mpcModbusReadCoefficientRequest.Quantity * 16 - 1;

            return new ModbusAddressRange(startAddress, (ushort)endAddress);
        }

        /// <summary>
        /// Accepts any CoefficientsParameterMappingBase; the base class further limits
        /// CoefficientsParameterMapping&lt;float&gt; to the range start.
        /// </summary>
        protected override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            if (parameterMapping is CoefficientsParameterMappingBase)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes the extracted registers with parameterAccess to the coefficient mapping's
        /// SetValue. Any other mapping type throws BusMappingException, which the base class
        /// records as an analysis error on that parameter.
        /// </summary>
        protected void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            var coefficientsParameterMapping = parameterMapping as CoefficientsParameterMappingBase;
            if (coefficientsParameterMapping == null)
            {
                throw new BusMappingException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The parameter mapping of parameter {0} isn't compatible with the transaction response type, the parameter mapping should be derived from type {1}",
                        parameterMapping.ParameterId,
                        typeof(CoefficientsParameterMappingBase).AssemblyQualifiedName));
            }
            coefficientsParameterMapping.SetValue(value, parameterAccess);
        }

        /// <summary>
        /// Counts the 16-bit registers a field spans from its bit position and length. BitPosition
        /// 0 with BitLength 32 puts 16 bits in the first register and 16 more after it, giving 2.
        /// BitPosition 8 with BitLength 32 puts 8 bits first and 24 after, giving 1 + 1 + 1 = 3.
        /// </summary>
        private int GetRegisterCountParameterOccupies(ModbusParameterMappingBase parameterMapping)
        {
            var registerCount = 1;
            if (parameterMapping.BitPosition + parameterMapping.BitLength > 16)
            {
                var bitLengthInCurrentRegister = 16 - parameterMapping.BitPosition;
                var restBitLengh = parameterMapping.BitLength - bitLengthInCurrentRegister;
                registerCount += restBitLengh / 16;
                if (restBitLengh % 16 != 0)
                {
                    registerCount++;
                }
            }

            return registerCount;
        }

        private ushort[] ExtractValueFromRawData(int startIndex, int count, ushort[] rawData)
        {
            var result = new ushort[count];
            for (var index = 0; index < count; index++)
            {
                result[index] = rawData[startIndex + index];
            }

            return result;
        }

        /// <summary>
        /// Requires exactly two decoded values and copies from index 0, ignoring both startAddress
        /// and the mapping's address. A register count above 2 reads past the array, and the
        /// resulting exception becomes a FailedToAnalyzeResponse error in the base class.
        /// </summary>
        protected override void MapToParameter(ushort[] rawData, int startAddress, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            if (rawData.Length != 2)
            {
                throw new BusMappingException(string.Format(CultureInfo.InvariantCulture, "The response rawData doesn't contain the value of parameter {0}.", parameterMapping.ParameterId));
            }

            var registerCount = GetRegisterCountParameterOccupies(parameterMapping);

            var value = this.ExtractValueFromRawData(0, registerCount, rawData);
            SetParameterValue(value, parameterMapping, parameterAccess);
        }
    }
}
