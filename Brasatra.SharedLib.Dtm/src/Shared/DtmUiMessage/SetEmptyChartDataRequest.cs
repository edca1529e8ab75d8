/*
 * Data-contract request with no payload besides the invoke id passed to RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class SetEmptyChartDataRequest : RequestBase
    {
        public SetEmptyChartDataRequest(Guid invokeId) : base(invokeId)
        {
        }

    }
}
