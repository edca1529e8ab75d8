namespace Brasatra.ModbusDevice.Dtm.Shared
{
    using System.Runtime.Serialization;

    [DataContract]
    public class DeviceRevision
    {
        public DeviceRevision(float HardwareVersion, float SoftwareVersion, int SoftwareRevision, string deviceName)
        {
            // Yields "vA.B.C", the form IsHigherOrEqual parses. For example, 1.25 and 7 give
            // "v1.25.7". The comma is replaced so that decimal-comma cultures still produce dots.
            this.Revision = "v" + SoftwareVersion.ToString("N2").Replace(',', '.') + "." + SoftwareRevision.ToString();
            this.DeviceName = deviceName;
        }
        public DeviceRevision(string fullSoftwareVersion, string deviceName)
        {
            this.Revision = fullSoftwareVersion;
            this.DeviceName = deviceName;
        }

        [DataMember]
        public string Revision { get; private set; }

        [DataMember]
        public string DeviceName { get; private set; }
    }
}
