/*
 * Data-contract request for user logs, carrying an invoke id that goes to RequestBase and the
 * caller's current record count.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [DataContract]
    public class GetUserLogsRequest : RequestBase
    {
        public GetUserLogsRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public int CurrentNumberOfRecords { get; set; }
    }
}
