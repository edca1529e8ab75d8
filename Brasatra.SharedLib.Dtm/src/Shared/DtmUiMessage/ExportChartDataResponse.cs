/*
 * Data-contract response for a chart export, with a status text, a success flag and a parameter
 * resource provider.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExportChartDataResponse : DtmResponseMessage
    {
        public ExportChartDataResponse()
        {
            
        }

        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// This member is typed as an interface, so data-contract serialization needs its concrete
        /// type registered as a known type.
        /// </summary>
        [DataMember]
        public IResourceProvider ParameterResourceProvider { get; set; }

        [DataMember]
        public bool Success { get; set; }
    }
}
