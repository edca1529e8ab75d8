using System;
using System.Runtime.Serialization;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// One chart sample: the time it was taken, its value and the series it belongs to.
    /// </summary>
    [DataContract]
    public class MeasureModel
    {
        [DataMember]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// NaN marks a gap in the plotted line.
        /// </summary>
        [DataMember]
        public double Value { get; set; }

        /// <summary>
        /// Series number; the charts show ids 0, 1 and 2.
        /// </summary>
        [DataMember]
        public int Id { get; set; }
    }
}
