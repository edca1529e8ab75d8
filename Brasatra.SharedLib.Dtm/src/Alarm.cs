using System;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// One alarm shown in the alarm list: when it was seen, its level, and the token of its name.
    /// </summary>
    public class Alarm
    {
        #region Constructors

        /// <summary>
        /// Creates an empty alarm.
        /// </summary>
        public Alarm()
        {
        }

        /// <summary>
        /// Creates the alarm that a DTM reported.
        /// </summary>
        public Alarm(AlarmModel alarmModel)
        {
            Time = alarmModel.Time;
            AlarmToken = new ResourceToken(string.Empty, alarmModel.AlarmToken);
            Id = alarmModel.AlarmToken;
        }

        #endregion

        #region Properties

        public DateTime Time { get; set; }

        /// <summary>
        /// The level, e.g. "H" for high.
        /// </summary>
        public string AlarmLevel { get; set; }

        public ResourceToken AlarmToken { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// The translated name, set when the alarm list takes the alarm.
        /// </summary>
        public string AlarmText { get; set; }

        #endregion
    }
}
