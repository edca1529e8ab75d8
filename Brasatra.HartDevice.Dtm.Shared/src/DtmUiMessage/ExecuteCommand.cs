/*
 * Defines the command execution exchange. The request names a command byte with optional raw
 * CommunicationData, a NewValue, parameter ids, UI tokens and display switches. The response
 * returns per-command result entries, a command number, an optional code and a raw buffer.
 * CmdResponseInfo is the entry type of the response list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExecuteCommandRequest : RequestBase
    {
        public ExecuteCommandRequest(Guid invokeId) : base(invokeId)
        {
            // Defaults set here: an empty parameter list, so callers can add ids without a null
            // check, and both display switches on, so a sender must clear them explicitly to
            // suppress them.
            ParameterIds = new List<string>();
            DisplayAlarm = true;
            DisplayLog = true;
        }

        [DataMember]
        public string PopupTitleToken { get; set; }

        [DataMember]
        public IList<string> ParameterIds { get; set; }

        [DataMember]
        public byte CommandId { get; set; }

        [DataMember]
        public byte[] CommunicationData { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public bool DisplayAlarm { get; set; }

        [DataMember]
        public int ExecuteInMilisecondsLoop { get; set; }

        [DataMember]
        public string ActionTokenName { get; set; }

        [DataMember]
        public bool DisplayLog { get; set; }
    }

    [DataContract]
    public class ExecuteCommandResponse : DtmResponseMessage, IExecuteCommandResponse
    {
        public ExecuteCommandResponse()
        {
            // Starts with an empty list, so the responder can append entries and a reader can
            // iterate without a null check.
            ResponseInfo = new List<CmdResponseInfo>();
        }

        [DataMember]
        public IList<CmdResponseInfo> ResponseInfo { get; set; }

        [DataMember]
        public int Cmd { get; set; }

        /// <summary>
        /// Nullable, so a reply can leave Code unset (null), which a reader can tell apart from an
        /// explicit 0.
        /// </summary>
        [DataMember]
        public int? Code { get; set; }

        [DataMember]
        public byte[] ResposneBuffer { get; set; }
    }

    /// <summary>
    /// Entry type of ExecuteCommandResponse.ResponseInfo. It pairs a command id with optional
    /// message and device status ids, which are null when not set, plus free text.
    /// </summary>
    public class CmdResponseInfo
    {
        [DataMember]
        public int? MassageId { get; set; }

        [DataMember]
        public int? DeviceStatusId { get; set; }

        [DataMember]
        public byte CommandId { get; set; }

        [DataMember]
        public string AdditionalInfo { get; set; }

        public CmdResponseInfo()
        {
        }
    }
}
