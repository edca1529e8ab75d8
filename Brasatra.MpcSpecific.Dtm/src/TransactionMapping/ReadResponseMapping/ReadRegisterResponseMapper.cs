/*
 * Shared base for register read mappers. Given the register values of a reply and the range start,
 * it locates each mapping's registers by address offset and works out how many registers the
 * mapping's bit field covers. It copies those registers out and leaves storing the copy to the
 * subclass via SetParameterValue.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping
{
    using System.Globalization;

    using Fdt.Communication;
    using Fdt.Communication.Modbus;

    using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
    using SydaRio.DtmManager.Communication.BusMapping.Logging;
    using SydaRio.DtmManager.Communication.Modbus;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;

    internal abstract class ReadRegisterResponseMapper<TResponseType> : ModbusReadResponseMapperBase<ushort[], TResponseType>
        where TResponseType : ModbusTransactionResponse
    {
        protected ReadRegisterResponseMapper(
            IModbusBusMappingJobStateAccessor busMappingJobStateAccessor,
            IBusMappingLogger busMappingLogger,
            IModbusTransactionResponseMapper nextMapper)
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        {
        }

        /// <summary>
        /// Sealed so every register mapper uses the same offset rule. A mapping at address 105 in a
        /// reply starting at 100 reads from index 5, and a mapping below the start throws
        /// BusMappingException. Reading beyond the data throws IndexOutOfRangeException, which the
        /// base class also records as an error for that mapping.
        /// </summary>
        protected sealed override void MapToParameter(ushort[] rawData, int startAddress, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            var indexOffsetOfStartAddress = parameterMapping.Address - startAddress;
            if (indexOffsetOfStartAddress < 0)
            {
                throw new BusMappingException(string.Format(CultureInfo.InvariantCulture, "The response rawData doesn't contain the value of parameter {0}.", parameterMapping.ParameterId));
            }

            var registerCount = GetRegisterCountParameterOccupies(parameterMapping);
            var value = this.ExtractValueFromRawData(indexOffsetOfStartAddress, registerCount, rawData);
            SetParameterValue(value, parameterMapping, parameterAccess);
        }

        protected abstract void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess);

        /// <summary>
        /// A field that fits within one register counts 1. BitPosition 4 with BitLength 20 has 12
        /// bits in the first register and spills 8 bits into a second, giving 2.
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

        /// <summary>
        /// Copies count values starting at startIndex into a new array, so changes to the copy
        /// leave rawData untouched.
        /// </summary>
        private ushort[] ExtractValueFromRawData(int startIndex, int count, ushort[] rawData)
        {
            var result = new ushort[count];
            for (var index = 0; index < count; index++)
            {
                result[index] = rawData[startIndex + index];
            }

            return result;
        }
    }
}
