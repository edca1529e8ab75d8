/*
 * Maps write-single-register responses onto holding-register mappings; the range comes from the
 * matching ModbusWriteSingleRegisterRequest, and other request types throw ArgumentException.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping
{
    using Fdt.Communication;
    using Fdt.Communication.Modbus;
    using System;
    using System.Globalization;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;

    internal class WriteSingleRegisterResponseMapper : WriteRegisterResponseMapper<ModbusWriteSingleRegisterResponse>
    {
        public WriteSingleRegisterResponseMapper(IModbusTransactionResponseMapper nextMapper) : base(nextMapper)
        {
        }

        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var modbusWriteSingleRegisterRequest = request as ModbusWriteSingleRegisterRequest;

            if (modbusWriteSingleRegisterRequest == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadCoilRequest."), "request");
            }

            ushort firstAddress = modbusWriteSingleRegisterRequest.OutputAddress;
            // A single-register write covers one address, so start and end are equal: output
            // address 40 gives the range 40..40.
            ushort lastAddress = firstAddress;

            return new ModbusAddressRange(firstAddress, lastAddress);
        }
    }
}
