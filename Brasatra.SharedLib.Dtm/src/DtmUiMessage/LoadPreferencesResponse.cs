/*
 * Data-contract response that adds no members to DtmResponseMessage.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [DataContract]
    public class LoadPreferencesResponse : DtmResponseMessage
    {

    }
}
