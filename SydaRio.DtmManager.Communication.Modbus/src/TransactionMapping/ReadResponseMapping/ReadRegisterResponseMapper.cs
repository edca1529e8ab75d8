/*
 * Maps register read responses onto parameters. For each mapping it takes the parameter's register
 * offset from the response's start address, works out how many 16-bit registers the parameter's
 * bit range spans, and copies that slice out of the raw data. It then hands the slice to the
 * derived class's SetParameterValue. Holding and input register mappers differ only in the hooks
 * they supply. MapToParameter overrides a method declared in ModbusReadResponseMapperBase.
 */
using System;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using System.Globalization;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
    internal abstract class ReadRegisterResponseMapper<TResponseType>: ModbusReadResponseMapperBase<ushort[],TResponseType>
        where TResponseType : ModbusTransactionResponse
    {
        /// <summary>
        /// rawData begins at the register at startAddress, so a mapping at address 103 in a
        /// response starting at 100 uses index 3; an address below the start raises
        /// BusMappingException.
        /// </summary>
        protected sealed override void MapToParameter(ushort[] rawData, int startAddress, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess)
        {
            int parameterStartIndex = parameterMapping.Address - startAddress;
            if (parameterStartIndex < 0)
            {
                throw new BusMappingException(String.Format(CultureInfo.InvariantCulture, "The response rawData doesn't contain the value of parameter {0}.", parameterMapping.ParameterId));
            }

            int count = GetRegisterCountParameterOccupies(parameterMapping);
            ushort[] parameterRawData = ExtractValueFromRawData(parameterStartIndex, count, rawData);
            SetParameterValue(parameterRawData, parameterMapping, parameterAccess);
        }

        /// <summary>
        /// Counts the registers a bit range touches. With BitPosition 12 and BitLength 24: 12 + 24
        /// = 36 exceeds 16, the first register holds 4 bits, 20 bits remain, 20 / 16 adds one full
        /// register, and the remainder of 4 adds one more, giving 3. A range that fits, such as
        /// position 0 with length 16, stays at 1.
        /// </summary>
        private int GetRegisterCountParameterOccupies(ModbusParameterMappingBase parameterMapping)
        {
            int registerCount = 1;
            if (parameterMapping.BitPosition + parameterMapping.BitLength > ModbusMappingConstants.BitCountOfOneRegister)
            {
                int remainingBitCountOfFirstRegister = ModbusMappingConstants.BitCountOfOneRegister - parameterMapping.BitPosition;
                int remainingBitCountToMap = parameterMapping.BitLength - remainingBitCountOfFirstRegister;

                registerCount += (remainingBitCountToMap / ModbusMappingConstants.BitCountOfOneRegister);

                int bitCountOfLastRegister = remainingBitCountToMap % ModbusMappingConstants.BitCountOfOneRegister;
                if (bitCountOfLastRegister != 0)
                {
                    registerCount++;
                }
            }
            return registerCount;
        }
        
        /// <summary>
        /// Copies count registers starting at startIndex into a new array; only the lower bound is
        /// checked by the caller, so reading past the end of rawData raises
        /// IndexOutOfRangeException.
        /// </summary>
        private ushort[] ExtractValueFromRawData(int startIndex, int count, ushort[] rawData)
        {
            ushort[] parameterRawData = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                parameterRawData[i] = rawData[startIndex + i];
            }
            return parameterRawData;
        }

        /// <summary>
        /// Hook that receives the extracted slice; the shown derived classes cast the mapping to
        /// their register kind and let it store the value.
        /// </summary>
        protected abstract void SetParameterValue(ushort[] value, ModbusParameterMappingBase parameterMapping, IParameterAccess parameterAccess);

        protected ReadRegisterResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IBusMappingLogger busMappingLogger, IModbusTransactionResponseMapper nextMapper)
            : base(busMappingJobStateAccessor, busMappingLogger, nextMapper)
        {}
    }
}
