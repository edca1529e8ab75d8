/*
 * Request that carries only the invoke id handed to RequestBase; it signals that the DTM is
 * closing.
 */
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class NotifyCloseDtmRequest : RequestBase
    {
        public NotifyCloseDtmRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
