/*
 * Pairs a request, which carries only an invoke id passed to its base, with a response that hands
 * back a resource provider.
 */
using System;
using SydaRio.DtmManager.DtmUiMessages;
using Fdt.Dtm;
using SydaRio.DtmManager.Globalization;
using System.Resources;

namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class InitDeviceModelResourceRequest : RequestBase
    {
        public InitDeviceModelResourceRequest(Guid invokeId) : base(invokeId)
        {
        }
    }

    [System.Runtime.Serialization.DataContractAttribute]
    public class InitDeviceModelResourceResponse : DtmResponseMessage
    {
        /// <summary>
        /// Null until a sender assigns it.
        /// </summary>
        public IResourceProvider ParameterResourceProvider { get; set; }
    }
}
