/*
 * Request message, serialized through DataContract, that names a function by the string Id and can
 * carry a ModbusTransactionRequest with two flags for alarm and log display.
 */
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExecuteFunctionRequest : RequestBase
    {
        [DataMember]
        public string Id
        {
            get;
            set;
        }

        [DataMember]
        public ModbusTransactionRequest ModbusTransactionRequest
        {
            get;
            set;
        }

        [DataMember]
        public bool DisplayAlarm
        {
            get;
            set;
        }

        [DataMember]
        public bool DisplayLog
        {
            get;
            set;
        }

        public ExecuteFunctionRequest(Guid invokeId, string funcId) : base(invokeId)
        {
            Id = funcId;
            // Alarm display starts off and log display on. DataContractSerializer does not run
            // constructors, so deserialized copies take these flags from the stream.
            DisplayAlarm = false;
            DisplayLog = true;
        }
    }
}
