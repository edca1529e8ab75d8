/*
 * Request and response pair for updating one parameter. The request carries the parameter id and
 * its value as a string, an OnlyUnitUpdate flag and an integer InputType. The response adds
 * nothing to DtmResponseMessage.
 */
using System;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class UpdateLinearParametersRequest : RequestBase
    {
        public UpdateLinearParametersRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public string ParameterId { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public bool OnlyUnitUpdate { get; set; }

        [DataMember]
        public int InputType { get; set; }
    }

    [DataContract]
    public class UpdateLinearParametersResponse : DtmResponseMessage
    {
        public UpdateLinearParametersResponse()
        {
        }
    }
}
