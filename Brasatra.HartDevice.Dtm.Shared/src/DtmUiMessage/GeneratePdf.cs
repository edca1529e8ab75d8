/*
 * Request and response pair for PDF generation. The request identifies its subject by a string Id.
 * The response returns two models, a SingleSilTestModel and a SilTestModel, for the receiver to
 * render.
 */
using System;
using System.Runtime.Serialization;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.HartDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GeneratePdfRequest : RequestBase
    {
        public GeneratePdfRequest(Guid invokeId) : base(invokeId)
        {
        }

        [DataMember]
        public string Id { get; set; }
    }

    public class GeneratePdfResponse : DtmResponseMessage
    {
        public GeneratePdfResponse()
        {
        }

        [DataMember]
        public SingleSilTestModel SingleSilTestModelFromBl { get; set; }

        [DataMember]
        public SilTestModel SilTestData { get; set; }
    }
}
