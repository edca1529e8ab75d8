/*
 * Data-contract response carrying new parameter change log records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [DataContract]
    public class GetUserLogsResponse : DtmResponseMessage
    {
        /// <summary>
        /// The list is empty on construction, but data-contract deserialization does not run this
        /// initializer.
        /// </summary>
        [DataMember] public List<ParamChangeLogModel> NewRecords { get; set; } = new List<ParamChangeLogModel>();
    }
}
