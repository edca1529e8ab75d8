/*
 * Response carrying the measurement archive as an array of MeasurementArchiveItem records; the
 * array stays null unless the sender sets it.
 */
using Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive;
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetMeasurementArchiveResponse : DtmResponseMessage
    {
        [DataMember]
        public MeasurementArchiveItem[] MeasurementArchiveItems
        {
            get;
            set;
        }

        public GetMeasurementArchiveResponse()
        {
        }
    }
}
