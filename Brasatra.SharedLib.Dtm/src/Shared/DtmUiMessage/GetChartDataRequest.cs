/*
 * Data-contract request for chart data; its only content is the invoke id given to RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetChartDataRequest : RequestBase
    {
        public GetChartDataRequest(Guid invokeId) : base(invokeId)
        {
        }

    }
}
