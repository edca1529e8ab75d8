/*
 * Event message derived from DtmEventMessage that carries an integer emergency code and a text.
 * The constructor sets both values, and both are serialized as data members.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class DtmEventEmergency : DtmEventMessage
    {
        [DataMember]
        public int EmergencyCode { get; set; }

        [DataMember]
        public string EmergencyMessage { get; set; }

        public DtmEventEmergency(int code, string message)
        {
            EmergencyCode = code;
            EmergencyMessage = message;
        }
    }
}
