/*
 * Data-contract response returning alarms as alarm models; the list has no initializer, so it may
 * be null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace Brasatra.SharedLib.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetLastAlarmsResponse : DtmResponseMessage
    {
        [DataMember]
        public List<AlarmModel> Alarms { get; set; }
    }
}
