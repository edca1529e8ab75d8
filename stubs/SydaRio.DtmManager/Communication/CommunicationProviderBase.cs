// Stand-in for the DTM framework's CommunicationProviderBase (SydaRio.DtmManager.Communication): the members the product calls and overrides; the channel itself is still to be written.
using System;

using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

using SydaRio.DtmManager.FdtIntegration;

namespace SydaRio.DtmManager.Communication
{
    /// <summary>
    /// Owns the communication channel of a DTM: connect (with device type check), transactions
    /// and disconnect.
    /// </summary>
    public abstract class CommunicationProviderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        protected CommunicationProviderBase(DeviceModelBase deviceModel)
        {
            DeviceModel = deviceModel;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Tells whether a connection to the device exists.
        /// </summary>
        /// <returns>True when connected.</returns>
        public bool IsDtmOnline()
        {
            throw new NotImplementedException("CommunicationProviderBase.IsDtmOnline: the channel is still to be written.");
        }

        /// <summary>
        /// Starts to get (open if needed) a connection to the device.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginGetConnection(AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException("CommunicationProviderBase.BeginGetConnection: the channel is still to be written.");
        }

        /// <summary>
        /// Waits for the connection.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The communication reference.</returns>
        public Guid EndGetConnection(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<Guid>.End(asyncResult);
        }

        /// <summary>
        /// Starts to send transactions to the device.
        /// </summary>
        /// <param name="requests">The requests, answered in their order.</param>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="progress">Progress callback, may be null.</param>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public virtual IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> requests, Guid communicationReference,
            ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            throw new NotImplementedException("CommunicationProviderBase.BeginCommunicationRequest: the channel is still to be written.");
        }

        /// <summary>
        /// Waits for the responses.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The responses in request order.</returns>
        public virtual FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<FdtList<TransactionResponse>>.End(asyncResult);
        }

        /// <summary>
        /// Starts to close a connection.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="callback">Called on completion.</param>
        /// <param name="abort">Whether pending transactions are aborted.</param>
        /// <returns>The pending operation.</returns>
        public ManualDtmOperation BeginCloseConnection(Guid communicationReference, AsyncCallback callback, AbortPendingTransactions abort)
        {
            throw new NotImplementedException("CommunicationProviderBase.BeginCloseConnection: the channel is still to be written.");
        }

        /// <summary>
        /// Waits for the connection to be closed.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        public void EndCloseConnection(IAsyncResult asyncResult)
        {
            ManualDtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Creates the protocol-specific connect request.
        /// </summary>
        /// <returns>The connect request.</returns>
        protected abstract ConnectRequest CreateConnectRequest();

        /// <summary>
        /// Creates the protocol-specific disconnect request.
        /// </summary>
        /// <param name="communicationReference">The connection to close.</param>
        /// <returns>The disconnect request.</returns>
        protected abstract DisconnectRequest CreateDisconnectRequest(Guid communicationReference);

        /// <summary>
        /// Checks the connected device type; completes the operation with the result. The default
        /// accepts every device.
        /// </summary>
        /// <param name="operation">The operation to complete.</param>
        /// <param name="communicationReference">The connection.</param>
        protected virtual void CheckDeviceType(ManualDtmOperation<DeviceTypeCheckResult> operation, Guid communicationReference)
        {
            operation.SetResult(DeviceTypeCheckResult.Ok);
        }

        #endregion Methods
    }
}
