/*
 * Request and response pair for writing parameters. The request carries a page id and a list of
 * ParameterDescription change records, and the response returns a list of ParameterUiInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class WriteParametersRequest : RequestBase
    {
        public WriteParametersRequest(Guid invokeId) : base(invokeId)
        {
            ParameterChangeDesc = new List<ParameterDescription>();
        }

        [DataMember]
        public string PageId { get; set; }

        /// <summary>
        /// Private setter: the constructor creates the list once, and callers fill it in place
        /// instead of assigning a new one.
        /// </summary>
        [DataMember]
        public IList<ParameterDescription> ParameterChangeDesc { get; private set; }
    }

    public class WriteParametersResponse : DtmResponseMessage
    {
        public WriteParametersResponse()
        {
            ParameterUiInfos = new List<ParameterUiInfo>();
        }

        [DataMember]
        public IList<ParameterUiInfo> ParameterUiInfos { get; private set; }
    }
}
