/*
 * Maps write-multiple-registers responses onto holding-register mappings, taking the written range
 * from the matching ModbusWriteMultipleRegistersRequest; other request types throw
 * ArgumentException.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping
{
    using Fdt.Communication;
    using Fdt.Communication.Modbus;
    using System;
    using System.Globalization;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;

    internal class WriteMultipleRegistersResponseMapper : WriteRegisterResponseMapper<ModbusWriteMultipleRegistersResponse>
    {
        public WriteMultipleRegistersResponseMapper(IModbusTransactionResponseMapper nextMapper) : base(nextMapper)
        {
        }

        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            var modbusWriteMultipleRegistersRequest = request as ModbusWriteMultipleRegistersRequest;

            if (modbusWriteMultipleRegistersRequest == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadCoilRequest."), "request");
            }

            ushort firstAddress = modbusWriteMultipleRegistersRequest.OutputAddress;
            // One address per register value: start 100 with three values gives 100..102. With no
            // values and a start of 100 the end is 99, so no mapping matches.
            int lastAddress = firstAddress + modbusWriteMultipleRegistersRequest.RegisterValues.Length - 1;

            return new ModbusAddressRange(firstAddress, (ushort)lastAddress);
        }
    }
}
