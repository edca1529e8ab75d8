/*
 * Request that carries only the invoke id handed to RequestBase; it asks for the event archive.
 */
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetEventArchiveRequest : RequestBase
    {
        public GetEventArchiveRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
