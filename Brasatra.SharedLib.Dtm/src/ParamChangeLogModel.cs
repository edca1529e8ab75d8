using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.Parameter.Types;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// One entry of the user change log: which parameter or action, when, the old and new value
    /// and the outcome.
    /// </summary>
    [DataContract]
    public class ParamChangeLogModel
    {
        public ParamChangeLogModel()
        {
        }

        /// <summary>
        /// Starts an entry for the given parameter, stamped with the current time.
        /// </summary>
        public ParamChangeLogModel(IParameter parameter)
        {
            Time = DateTime.Now;
            ParamIdToken = parameter.Id;
        }

        [DataMember]
        public DateTime Time { get; set; }

        /// <summary>
        /// Parameter id, or the name of the executed action.
        /// </summary>
        [DataMember]
        public string ParamIdToken { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public string OldValue { get; set; }

        /// <summary>
        /// Error text of the parameter after the write.
        /// </summary>
        [DataMember]
        public string ErrorInfo { get; set; }

        /// <summary>
        /// "OK" or the error code of the transaction.
        /// </summary>
        [DataMember]
        public string ErrorInfoToken { get; set; }
    }
}
