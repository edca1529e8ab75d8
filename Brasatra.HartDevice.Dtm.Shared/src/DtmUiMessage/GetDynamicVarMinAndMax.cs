/*
 * Request and response pair that returns parameter identifiers. The request carries only the
 * invoke id. The response names a secondary variable id, min and max parameter ids for two groups,
 * G1 and G2, and a list of further parameter ids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetDynamicVarMinAndMaxRequest : RequestBase
    {
        public GetDynamicVarMinAndMaxRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [DataContract]
    public class GetDynamicVarMinAndMaxResponse : DtmResponseMessage
    {
        [DataMember]
        public string SecondaryVariableId { get; set; }

        [DataMember]
        public string G1ParamMinId { get; set; }

        [DataMember]
        public string G1ParamMaxId { get; set; }

        [DataMember]
        public string G2ParamMinId { get; set; }

        [DataMember]
        public string G2ParamMaxId { get; set; }

        /// <summary>
        /// Initialized inline, so a response built with new has an empty, non-null list even when
        /// no extra ids are added.
        /// </summary>
        [DataMember]
        public List<string> AdditionalParamsCollection { get; set; } = new List<string>();

        public GetDynamicVarMinAndMaxResponse()
        {
        }
    }
}
