/*
 * Data-contract request for historical chart data; it carries only the invoke id given to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetHistoricalChartDataRequest : RequestBase
    {
        public GetHistoricalChartDataRequest(Guid invokeId) : base(invokeId)
        {
        }

    }
}
