/*
 * Defines two request and response pairs for SIL tests. The update request sends a test name, a
 * pass or fail flag and a single result table, and its response returns a SingleSilTestModel
 * through IUpdateSilTestStatusResponse. The register request sends a complete SilTestModel, and
 * its response adds no members.
 */
using System;
using System.Runtime.Serialization;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class UpdateSilTestStatusRequest : RequestBase
    {
        public UpdateSilTestStatusRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public string TestName { get; set; }

        [DataMember]
        public bool TestStatus { get; set; }

        /// <summary>
        /// One SingleSilTestResultModel per request, so each update carries the results of the
        /// single test named in TestName.
        /// </summary>
        [DataMember]
        public SingleSilTestResultModel ResultTable { get; set; }
    }

    [DataContract]
    public class UpdateSilTestStatusResponse : DtmResponseMessage, IUpdateSilTestStatusResponse
    {
        [DataMember]
        public SingleSilTestModel SingleSilTestModelFromBl { get; set; }

        public UpdateSilTestStatusResponse()
        {
        }
    }

    [DataContract]
    public class RegSilTestVmRequest : RequestBase
    {
        public RegSilTestVmRequest(Guid invokeId) : base(invokeId)
        {
        }

        /// <summary>
        /// Carries the whole SilTestModel in a single message rather than field by field.
        /// </summary>
        [DataMember]
        public SilTestModel SilTestVM { get; set; }
    }

    [DataContract]
    public class RegSilTestVmResponse : DtmResponseMessage
    {
        public RegSilTestVmResponse()
        {
        }
    }
}
