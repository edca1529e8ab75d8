/*
 * Request that carries only the invoke id handed to RequestBase; it asks for the measurement
 * archive.
 */
using SydaRio.DtmManager.DtmUiMessages;
using System;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class GetMeasurementArchiveRequest : RequestBase
    {
        public GetMeasurementArchiveRequest(Guid invokeId) : base(invokeId)
        {
        }
    }
}
