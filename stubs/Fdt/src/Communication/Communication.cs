// Stand-in for the FDT 2.0 communication types of namespace Fdt.Communication (transactions, connect/disconnect, errors), written from the product's calls.
using System;
using System.Runtime.Serialization;

namespace Fdt.Communication
{
    /// <summary>
    /// Tells whether pending transactions are aborted when a connection is closed.
    /// </summary>
    public enum AbortPendingTransactions
    {
        /// <summary>Pending transactions are completed first.</summary>
        DoNotAbort,

        /// <summary>Pending transactions are aborted.</summary>
        Abort
    }

    /// <summary>
    /// Result of the device type check done on connect.
    /// </summary>
    public enum DeviceTypeCheckResult
    {
        /// <summary>The device matches the DTM.</summary>
        Ok,

        /// <summary>The device is of another vendor or type.</summary>
        WrongVendor
    }

    /// <summary>
    /// Describes a communication error of a transaction.
    /// </summary>
    [DataContract]
    public class CommunicationError
    {
        /// <summary>
        /// Initializes an empty error.
        /// </summary>
        public CommunicationError()
        {
        }

        /// <summary>
        /// Initializes an error with code and description.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="description">The description.</param>
        public CommunicationError(string errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        /// <summary>Gets or sets the error code.</summary>
        [DataMember]
        public string ErrorCode { get; set; }

        /// <summary>Gets or sets a description of the error.</summary>
        [DataMember]
        public string Description { get; set; }
    }

    /// <summary>
    /// Base of the protocol-specific connect requests.
    /// </summary>
    [DataContract]
    public abstract class ConnectRequest
    {
    }

    /// <summary>
    /// Base of the protocol-specific disconnect requests.
    /// </summary>
    [DataContract]
    public abstract class DisconnectRequest
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="communicationReference">The connection to close.</param>
        protected DisconnectRequest(Guid communicationReference)
        {
            CommunicationReference = communicationReference;
        }

        /// <summary>Gets or sets the connection to close.</summary>
        [DataMember]
        public Guid CommunicationReference { get; set; }
    }

    /// <summary>
    /// Base of all transaction requests; the Id pairs a request with its response.
    /// </summary>
    [DataContract]
    public abstract class TransactionRequest
    {
        /// <summary>Gets or sets the id that pairs this request with its response.</summary>
        [DataMember]
        public string Id { get; set; }
    }

    /// <summary>
    /// Base of all transaction responses; the Id is the one of the answered request.
    /// </summary>
    [DataContract]
    public abstract class TransactionResponse
    {
        /// <summary>Gets or sets the id of the answered request.</summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>Gets or sets the error; null when the transaction succeeded.</summary>
        [DataMember]
        public CommunicationError ErrorInformation { get; set; }
    }
}
