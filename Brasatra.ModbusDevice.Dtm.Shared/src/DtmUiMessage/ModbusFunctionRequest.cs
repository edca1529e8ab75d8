/*
 * Request message that names a ModbusActions value and can carry a ModbusTransactionRequest with
 * flags for alarm and log display. The action is fixed when the object is built, while the
 * transaction and the flags stay publicly settable.
 */
using Brasatra.MpcSpecific.Dtm.Model;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ModbusFunctionRequest : RequestBase
    {
        [DataMember]
        public ModbusActions ModbusAction
        {
            // Set through the constructor; the private setter lets DataContractSerializer read it.
            get;
            private set;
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
        /// <summary>
        /// Alarm display starts off and log display on, as in ExecuteFunctionRequest. A
        /// deserialized copy takes the action and both flags from the stream instead.
        /// </summary>
        public ModbusFunctionRequest(Guid invokeId, ModbusActions modbusAction) : base(invokeId)
        {
            ModbusAction = modbusAction;
            DisplayAlarm = false;
            DisplayLog = true;
        }
    }
}
