/*
 * Response whose only added member is a DeviceRevision, serialized together with the
 * DtmResponseMessage base.
 */
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDeviceRevisionResponse : DtmResponseMessage
    {
        [DataMember]
        public DeviceRevision DeviceRevision
        {
            get;
            set;
        }

        public InitDeviceRevisionResponse()
        {
        }
    }
}
