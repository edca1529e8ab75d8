/*
 * Request and response pair for reading parameters. The request names a page, a list of parameter
 * ids and a command byte. The response returns one UI info list plus optional message and device
 * status ids and the command byte.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ReadParametersRequest : RequestBase
    {
        public ReadParametersRequest(Guid invokeId) : base(invokeId)
        {
            ParameterIds = new List<string>();
        }

        [DataMember]
        public string PageId { get; set; }

        [DataMember]
        public IList<string> ParameterIds { get; set; }

        [DataMember]
        public byte CommandId { get; set; }
    }

    public class ReadParametersResponse : DtmResponseMessage
    {
        public ReadParametersResponse()
        {
            ParameterUiInfos = new List<ParameterUiInfo>();
        }

        /// <summary>
        /// The setter is private, so the list created in the constructor is the one used; callers
        /// add to it rather than replace it.
        /// </summary>
        [DataMember]
        public IList<ParameterUiInfo> ParameterUiInfos { get; private set; }

        /// <summary>
        /// Both ids are nullable; null means no message or status was reported, as distinct from id
        /// 0.
        /// </summary>
        [DataMember]
        public int? MassageId { get; set; }

        [DataMember]
        public int? DeviceStatusId { get; set; }

        [DataMember]
        public byte CommandId { get; set; }
    }
}
