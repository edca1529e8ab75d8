/*
 * Response message that adds no fields to those DtmResponseMessage already has.
 */
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage
{
    [DataContract]
    public class ExecuteFunctionResponse : DtmResponseMessage
    {
        public ExecuteFunctionResponse()
        {
        }
    }
}
