/*
 * Request and response pair for initializing diagnostics. The response reports a status text, a
 * success flag, the HartRevision, and CPU software and hardware revisions.
 */
using System;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDiagnosticDeviceRequest : RequestBase
    {
        public InitDiagnosticDeviceRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [DataContract]
    public class InitDiagnosticDeviceResponse : DtmResponseMessage
    {
        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public HartRevision HartRevision { get; set; }

        /// <summary>
        /// Each CPU revision is split into separate unsigned major and minor members rather than
        /// one packed number, so software 2.5 arrives as Major = 2, Minor = 5.
        /// </summary>
        [DataMember]
        public uint CpuSoftRevisionMajor { get; set; }

        [DataMember]
        public uint CpuSoftRevisionMinor { get; set; }

        [DataMember]
        public uint CpuHardRevisionMajor { get; set; }

        [DataMember]
        public uint CpuHardRevisionMinor { get; set; }

        public InitDiagnosticDeviceResponse()
        {
        }
    }
}
