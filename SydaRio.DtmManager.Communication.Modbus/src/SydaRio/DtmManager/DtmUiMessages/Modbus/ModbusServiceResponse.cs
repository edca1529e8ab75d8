/*
 * Carries a Modbus transaction response as a serializable data-contract message; the response is
 * assigned only in the constructor, since its setter is private.
 */
using System.Runtime.Serialization;
using Fdt.Communication.Modbus;
using Fdt.Dtm;

namespace SydaRio.DtmManager.DtmUiMessages.Modbus
{
    [DataContract]
    public class ModbusServiceResponse: DtmResponseMessage
    {
        public ModbusServiceResponse(ModbusTransactionResponse modbusTransactionResponse)
        {
            ModbusResponse = modbusTransactionResponse;
        }

        [DataMember]
        public ModbusTransactionResponse ModbusResponse { get; private set; }
    }
}
