using System;
using System.Runtime.Serialization;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// One alarm reported by the device: when it was seen and the token of its name.
    /// </summary>
    [DataContract]
    public class AlarmModel
    {
        [DataMember]
        public DateTime Time { get; set; }

        [DataMember]
        public string AlarmToken { get; set; }
    }
}
