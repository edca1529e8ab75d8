/*
 * Response carrying the event archive as an array of EventArchiveItem records; the array stays
 * null unless the sender sets it.
 */
using Brasatra.ModbusDevice.Dtm.Shared.EventArchive;
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetEventArchiveResponse : DtmResponseMessage
    {
        [DataMember]
        public EventArchiveItem[] EventArchiveItems
        {
            get;
            set;
        }

        public GetEventArchiveResponse()
        {
        }
    }
}
