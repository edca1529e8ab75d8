/*
 * Wraps a Modbus transaction request together with an invoke id as a serializable data-contract
 * message; the request is assigned only in the constructor, since its setter is private.
 */
using System;
using System.Runtime.Serialization;
using Fdt.Communication.Modbus;
using Fdt.Dtm;


namespace SydaRio.DtmManager.DtmUiMessages.Modbus
{
    [DataContract]
    public class ModbusServiceRequest : RequestBase
    {
        public ModbusServiceRequest(Guid invokeId, ModbusTransactionRequest modbusTransactionRequest)
            : base(invokeId)
        {
            ModbusRequest = modbusTransactionRequest;
        }


        [DataMember]
        public ModbusTransactionRequest ModbusRequest { get; private set; }
    }
}
