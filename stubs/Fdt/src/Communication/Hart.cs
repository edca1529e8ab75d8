// Stand-in for the FDT 2.0 HART communication types (namespace Fdt.Communication.Hart): the connect request and the command
// request/response pair the HART DTM sends through the frame's channel. No file of the product declares them; their shape follows the
// HART protocol (command number and data bytes out; response code, device status and data bytes back).
using System;
using System.Runtime.Serialization;

namespace Fdt.Communication.Hart
{
    /// <summary>
    /// Opens a HART connection to the device at a polling address.
    /// </summary>
    [DataContract]
    public class HartConnectRequest : ConnectRequest
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="systemTag">The system tag of the DTM.</param>
        /// <param name="protocolId">The HART protocol.</param>
        /// <param name="pollingAddress">The device's polling address.</param>
        public HartConnectRequest(Guid systemTag, Guid protocolId, byte pollingAddress)
        {
            SystemTag = systemTag;
            ProtocolId = protocolId;
            PollingAddress = pollingAddress;
        }

        /// <summary>Gets or sets the system tag of the DTM.</summary>
        [DataMember]
        public Guid SystemTag { get; set; }

        /// <summary>Gets or sets the HART protocol.</summary>
        [DataMember]
        public Guid ProtocolId { get; set; }

        /// <summary>Gets or sets the device's polling address.</summary>
        [DataMember]
        public byte PollingAddress { get; set; }
    }

    /// <summary>
    /// Closes a HART connection.
    /// </summary>
    [DataContract]
    public class HartDisconnectRequest : DisconnectRequest
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="communicationReference">The connection to close.</param>
        public HartDisconnectRequest(Guid communicationReference) : base(communicationReference)
        {
        }
    }

    /// <summary>
    /// One HART command to the device: the command number and its request data bytes.
    /// </summary>
    [DataContract]
    public class HartTransactionRequest : TransactionRequest
    {
        /// <summary>Gets or sets the command number.</summary>
        [DataMember]
        public byte CommandNumber { get; set; }

        /// <summary>Gets or sets the request data bytes (none: empty).</summary>
        [DataMember]
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The device's answer to a HART command: the response code and device status bytes, and the response data bytes.
    /// </summary>
    [DataContract]
    public class HartTransactionResponse : TransactionResponse
    {
        /// <summary>Gets or sets the answered command number.</summary>
        [DataMember]
        public byte CommandNumber { get; set; }

        /// <summary>Gets or sets the response code (first status byte; 0: success).</summary>
        [DataMember]
        public byte ResponseCode { get; set; }

        /// <summary>Gets or sets the field device status (second status byte).</summary>
        [DataMember]
        public byte DeviceStatus { get; set; }

        /// <summary>Gets or sets the response data bytes, without the two status bytes.</summary>
        [DataMember]
        public byte[] Data { get; set; }
    }
}
