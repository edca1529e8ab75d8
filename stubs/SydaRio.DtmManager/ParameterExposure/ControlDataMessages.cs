// Stand-in for the DTM framework's page messages (SydaRio.DtmManager.DtmUiMessages) that the message-handler bases answer: page registration and control data.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.ParameterExposure;

namespace SydaRio.DtmManager.DtmUiMessages
{
    /// <summary>Answer to <see cref="RegisterPageRequest"/>.</summary>
    [DataContract]
    public class RegisterPageResponse : DtmResponseMessage
    {
        /// <summary>The registered page.</summary>
        [DataMember]
        public string PageId { get; set; }
    }

    /// <summary>Asks the DTM for the data of a page's controls.</summary>
    [DataContract]
    public class GetControlDataRequest : RequestBase
    {
        /// <summary>Creates the request.</summary>
        public GetControlDataRequest(Guid invokeId) : base(invokeId)
        {
        }

        /// <summary>The registered page whose working copy is read.</summary>
        [DataMember]
        public string PageId { get; set; }

        /// <summary>Where the values come from: the device sources read the device first.</summary>
        [DataMember]
        public DataSource DataSource { get; set; }

        /// <summary>The parameters to read; empty for all parameters of the page's data set.</summary>
        [DataMember]
        public List<string> ParameterIds { get; set; } = new List<string>();
    }
}

namespace SydaRio.DtmManager.DtmUiMessages
{
    /// <summary>
    /// Sends the values the user entered in a page's controls (<see cref="ParameterUiInfo.ParameterId"/> and
    /// <see cref="ParameterUiInfo.SerializedValue"/>); the DTM sets them in the page's working copy and answers with a
    /// <see cref="GetControlDataResponse"/> for those parameters (value, validation, dirty state).
    /// </summary>
    [DataContract]
    public class SetControlDataRequest : RequestBase
    {
        /// <summary>Creates the request.</summary>
        public SetControlDataRequest(Guid invokeId) : base(invokeId)
        {
        }

        /// <summary>The registered page.</summary>
        [DataMember]
        public string PageId { get; set; }

        /// <summary>The new values.</summary>
        [DataMember]
        public List<ParameterUiInfo> ParameterUiInfos { get; set; } = new List<ParameterUiInfo>();
    }
}
