/*
 * Request that carries only the invoke id handed to RequestBase; it asks for the device revision.
 */
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class InitDeviceRevisionRequest : RequestBase
    {
        public InitDeviceRevisionRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
