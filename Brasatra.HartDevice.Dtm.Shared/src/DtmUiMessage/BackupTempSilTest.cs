/*
 * Defines two data-contract request and response pairs for a prepare step and a restore step. Both
 * requests carry only the invoke id passed to RequestBase. The restore response adds nothing to
 * DtmResponseMessage. The prepare response carries a Message text and an IsReady flag and
 * implements IExecutionBackupResponse, so code holding that interface can read the prepare reply.
 */
using System;
using System.Runtime.Serialization;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class RestoreBackupTempSilTestRequest : RequestBase
    {
        public RestoreBackupTempSilTestRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [DataContract]
    public class PrepBackupTempSilTestRequest : RequestBase
    {
        public PrepBackupTempSilTestRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [DataContract]
    public class RestoreBackupTempSilTestResponse : DtmResponseMessage
    {
        public RestoreBackupTempSilTestResponse()
        {
        }
    }

    [DataContract]
    public class PrepBackupTempSilTestResponse : DtmResponseMessage, IExecutionBackupResponse
    {
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Both members of this response have public setters and no initializer, so IsReady is
        /// false and Message is null until the responder sets them.
        /// </summary>
        [DataMember]
        public bool IsReady { get; set; }

        public PrepBackupTempSilTestResponse()
        {
        }
    }
}
