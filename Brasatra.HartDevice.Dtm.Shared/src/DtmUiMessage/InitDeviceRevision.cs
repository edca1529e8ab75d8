/*
 * Request and response pair for the device revision. The request carries only its invoke id, and
 * the response returns a single HartRevision value.
 */
using System;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDeviceRevisionRequest : RequestBase
    {
        public InitDeviceRevisionRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [DataContract]
    public class InitDeviceRevisionResponse : DtmResponseMessage
    {
        [DataMember]
        public HartRevision HartRevision { get; set; }

        public InitDeviceRevisionResponse()
        {
        }
    }
}
