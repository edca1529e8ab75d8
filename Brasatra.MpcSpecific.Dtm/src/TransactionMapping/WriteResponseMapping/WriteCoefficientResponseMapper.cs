/*
 * Claims private Modbus responses that the base class recognises as coefficient writes, and marks
 * coefficient parameter mappings in the written range with the response's error. GetAddressRange
 * accepts only MpcModbusWriteCoefficientRequest and throws ArgumentException for any other request
 * type.
 */
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;

namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping
{
    using Fdt.Communication;
    using Fdt.Communication.Modbus;
    using System;
    using System.Globalization;
    using Mappings;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using TransactionCreation;

    internal class WriteCoefficientResponseMapper : ModbusWriteResponseMapperBase<ModbusPrivateResponse>
    {
        public WriteCoefficientResponseMapper(IModbusTransactionResponseMapper nextMapper)
            : base(nextMapper)
        {
        }

        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var mpcModbusWriteCoefficientRequest = request as MpcModbusWriteCoefficientRequest;

            if (mpcModbusWriteCoefficientRequest == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadCoilRequest."), "request");
            }

            ushort firstAddress = mpcModbusWriteCoefficientRequest.Address;
            int lastAddress = mpcModbusWriteCoefficientRequest.Quantity * 16 - 1;

            return new ModbusAddressRange(firstAddress, (ushort)lastAddress);
        }

        /// <summary>
        /// Restricts matching to CoefficientsParameterMappingBase mappings, so holding-register
        /// mappings at the same addresses are not affected by coefficient write responses.
        /// </summary>
        protected override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            if (parameterMapping is CoefficientsParameterMappingBase)
            {
                return true;
            }

            return false;
        }

    }
}
