/*
 * Response that reports diagnostic initialization through a Success flag, a free-text Status and
 * the DeviceRevision. The sender sets all three after construction, and all three are serialized.
 */
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDiagnosticDeviceResponse : DtmResponseMessage
    {
        [DataMember]
        public string Status
        {
            get;
            set;
        }
        [DataMember]
        public bool Success
        {
            get;
            set;
        }

        [DataMember]
        public DeviceRevision DeviceRevision
        {
            get;
            set;
        }

        public InitDiagnosticDeviceResponse()
        {
        }
    }
}
