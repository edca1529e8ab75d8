/*
 * Data-contract request for the latest alarms; it carries only the invoke id passed to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetLastAlarmsRequest : RequestBase
    {
        public GetLastAlarmsRequest(Guid invokeId) : base(invokeId)
        {
        }

    }
}
