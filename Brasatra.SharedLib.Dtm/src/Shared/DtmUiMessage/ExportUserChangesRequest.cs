/*
 * Data-contract request naming the file to export user changes to, with the invoke id passed to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExportUserChangesRequest : RequestBase
    {
        public ExportUserChangesRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public string FileName { get; set; }
    }
}
