/*
 * Data-contract request carrying the preferences to save: three precision settings, language and
 * layout codes, gauge precision and two font sizes, along with the invoke id passed to
 * RequestBase.
 */
using System;
using System.Runtime.Serialization;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [DataContract]
    public class SavePreferencesRequest : RequestBase
    {
        public SavePreferencesRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public int ValuePrecision { get; set; }

        [DataMember]
        public int SignificantPrecision { get; set; }

        [DataMember]
        public int SelectedPrecision { get; set; }

        [DataMember]
        public int Language { get; set; }

        [DataMember]
        public int Layout { get; set; }

        [DataMember]
        public int GaugePrecision { get; set; }

        /// <summary>
        /// The two font sizes are doubles, while every other preference here is an int.
        /// </summary>
        [DataMember]
        public double FontTextSize { get; set; }

        [DataMember]
        public double FontValueSize { get; set; }

    }
}
