// Stand-in for the FDT 2.0 communication channel a frame offers to a DTM (connect, transactions, disconnect), reduced to what the framework stand-in calls.
using System;

namespace Fdt.Communication
{
    /// <summary>
    /// The communication channel of the frame (the parent of a DTM on the bus).
    /// </summary>
    public interface ICommunicationChannel
    {
        /// <summary>
        /// Opens a connection to the device the request names.
        /// </summary>
        /// <param name="request">The protocol-specific connect request.</param>
        /// <returns>The communication reference of the new connection.</returns>
        Guid Connect(ConnectRequest request);

        /// <summary>
        /// Closes a connection.
        /// </summary>
        /// <param name="request">The protocol-specific disconnect request.</param>
        void Disconnect(DisconnectRequest request);

        /// <summary>
        /// Sends transactions over a connection and returns one response per request; each
        /// response carries the Id of its request.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="requests">The requests.</param>
        /// <returns>The responses.</returns>
        FdtList<TransactionResponse> Transact(Guid communicationReference, FdtList<TransactionRequest> requests);
    }
}
