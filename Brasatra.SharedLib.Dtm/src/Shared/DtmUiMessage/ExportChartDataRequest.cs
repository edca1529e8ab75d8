/*
 * Data-contract request naming the file to export chart data to, with the invoke id passed to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExportChartDataRequest : RequestBase
    {
        public ExportChartDataRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public string FileName { get; set; }
    }
}
