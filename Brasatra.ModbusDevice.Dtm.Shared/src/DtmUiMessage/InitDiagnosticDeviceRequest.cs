/*
 * Request that carries only the invoke id handed to RequestBase; it starts diagnostic device
 * initialization.
 */
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDiagnosticDeviceRequest : RequestBase
    {
        public InitDiagnosticDeviceRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
