/*
 * Data-contract response that adds no members to DtmResponseMessage.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExportUserChangesResponse : DtmResponseMessage
    {
        
    }
}
