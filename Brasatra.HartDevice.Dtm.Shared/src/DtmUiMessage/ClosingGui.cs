/*
 * Defines a request and response pair for closing the GUI. The request carries the invoke id and a
 * serialized Reconnect flag, and the response adds no members to DtmResponseMessage.
 */
using System;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ClosingGuiRequest : RequestBase
    {
        public ClosingGuiRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public bool Reconnect { get; set; }
    }

    [DataContract]
    public class ClosingGuiResponse : DtmResponseMessage
    {
        public ClosingGuiResponse()
        {
        }
    }
}
