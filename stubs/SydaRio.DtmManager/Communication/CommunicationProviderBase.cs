// Stand-in for the DTM framework's CommunicationProviderBase (SydaRio.DtmManager.Communication): connect, device type check, transactions and disconnect over the frame's channel.
using System;
using System.Collections.Generic;

using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

using SydaRio.DtmManager.FdtIntegration;

namespace SydaRio.DtmManager.Communication
{
    /// <summary>
    /// Owns the communication of a DTM over the frame's channel: the frame's connection (connect,
    /// device type check, disconnect), connections borrowed by jobs (get/close connection), and
    /// transactions.
    /// </summary>
    public abstract class CommunicationProviderBase
    {
        #region Fields

        private readonly object _sync = new object();

        // The connection the frame opened with Connect, or Guid.Empty.
        private Guid _frameConnection = Guid.Empty;

        // Connections handed out by GetConnection, with their number of users.
        private readonly Dictionary<Guid, int> _borrowedConnections = new Dictionary<Guid, int>();

        #endregion Fields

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

        /// <summary>Gets the connection the frame opened, or Guid.Empty.</summary>
        public Guid CommunicationReference
        {
            get
            {
                lock (_sync)
                {
                    return _frameConnection;
                }
            }
        }

        private ICommunicationChannel Channel
        {
            get
            {
                ICommunicationChannel channel = DeviceModel.CommunicationChannel;
                if (channel == null)
                {
                    throw new FdtOperationFailedException("The frame has given this DTM no communication channel.");
                }

                return channel;
            }
        }

        #endregion Properties

        #region Frame entry points

        /// <summary>
        /// Starts to connect the DTM to its device (frame call): the connect request comes from
        /// <see cref="CreateConnectRequest"/>.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation; its result is the communication reference.</returns>
        public IAsyncResult BeginConnect(AsyncCallback callback, object asyncState)
        {
            var operation = new ManualDtmOperation<Guid>("Connect", op => op.SetResult(Connect()), callback, asyncState);
            operation.Execute();
            return operation;
        }

        /// <summary>
        /// Waits for the connection.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The communication reference.</returns>
        public Guid EndConnect(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<Guid>.End(asyncResult);
        }

        /// <summary>
        /// Starts to disconnect the DTM (frame call): the disconnect request comes from
        /// <see cref="CreateDisconnectRequest"/>.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object asyncState)
        {
            var operation = new ManualDtmOperation("Disconnect", op => { Disconnect(); op.SetCompleted(); }, callback, asyncState);
            operation.Execute();
            return operation;
        }

        /// <summary>
        /// Waits for the disconnection.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        public void EndDisconnect(IAsyncResult asyncResult)
        {
            ManualDtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Starts the device type check on the frame's connection (frame call); runs
        /// <see cref="CheckDeviceType"/> as an asynchronous operation. The product completes the
        /// operation itself, so the caller should wait on it with a timeout.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginCheckDeviceType(AsyncCallback callback, object asyncState)
        {
            Guid reference = CommunicationReference;
            var operation = new ManualDtmOperation<DeviceTypeCheckResult>("CheckDeviceType", op =>
            {
                if (reference == Guid.Empty)
                {
                    throw new FdtOperationFailedException("The DTM is not connected.");
                }

                CheckDeviceType(op, reference);
            }, callback, asyncState);
            FrameworkOperations.Start(DeviceModel.DtmComponent, "CheckDeviceType", operation, DtmOperationExecutionType.Asynchronous);
            return operation;
        }

        /// <summary>
        /// Waits for the device type check.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The result of the check.</returns>
        public DeviceTypeCheckResult EndCheckDeviceType(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<DeviceTypeCheckResult>.End(asyncResult);
        }

        #endregion Frame entry points

        #region Methods

        /// <summary>
        /// Tells whether the frame has connected the DTM.
        /// </summary>
        /// <returns>True when connected.</returns>
        public bool IsDtmOnline()
        {
            return CommunicationReference != Guid.Empty;
        }

        /// <summary>
        /// Starts to get a connection to the device: the frame's connection when the DTM is online,
        /// otherwise a new one that the matching <see cref="BeginCloseConnection"/> closes.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginGetConnection(AsyncCallback callback, object asyncState)
        {
            var operation = new ManualDtmOperation<Guid>("GetConnection", op => op.SetResult(GetConnection()), callback, asyncState);
            operation.Execute();
            return operation;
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
            var operation = new ManualDtmOperation<FdtList<TransactionResponse>>("CommunicationRequest", op =>
            {
                FdtList<TransactionResponse> responses = Transact(requests, communicationReference);
                progress?.Invoke(new ProgressInfo<FdtList<TransactionResponse>>(100, responses), asyncState);
                op.SetResult(responses);
            }, callback, asyncState);
            operation.Execute();
            return operation;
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
        /// Starts to close a connection got with <see cref="BeginGetConnection"/>; the frame's own
        /// connection stays open.
        /// </summary>
        /// <param name="communicationReference">The connection.</param>
        /// <param name="callback">Called on completion.</param>
        /// <param name="abort">Whether pending transactions are aborted (all are completed here).</param>
        /// <returns>The pending operation.</returns>
        public ManualDtmOperation BeginCloseConnection(Guid communicationReference, AsyncCallback callback, AbortPendingTransactions abort)
        {
            var operation = new ManualDtmOperation("CloseConnection", op => { CloseConnection(communicationReference); op.SetCompleted(); }, callback, null);
            operation.Execute();
            return operation;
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

        private Guid Connect()
        {
            lock (_sync)
            {
                if (_frameConnection != Guid.Empty)
                {
                    return _frameConnection;
                }

                _frameConnection = Channel.Connect(CreateConnectRequest());
            }

            DeviceModel.OnOnlineStateChanged(true);
            return _frameConnection;
        }

        private void Disconnect()
        {
            lock (_sync)
            {
                if (_frameConnection == Guid.Empty)
                {
                    return;
                }

                Guid reference = _frameConnection;
                _frameConnection = Guid.Empty;
                Channel.Disconnect(CreateDisconnectRequest(reference));
            }

            DeviceModel.OnOnlineStateChanged(false);
        }

        private Guid GetConnection()
        {
            lock (_sync)
            {
                if (_frameConnection != Guid.Empty)
                {
                    return _frameConnection;
                }

                foreach (Guid borrowed in _borrowedConnections.Keys)
                {
                    _borrowedConnections[borrowed]++;
                    return borrowed;
                }

                Guid reference = Channel.Connect(CreateConnectRequest());
                _borrowedConnections.Add(reference, 1);
                return reference;
            }
        }

        private void CloseConnection(Guid communicationReference)
        {
            lock (_sync)
            {
                int users;
                if (!_borrowedConnections.TryGetValue(communicationReference, out users))
                {
                    // The frame's connection (or an unknown one) stays as it is.
                    return;
                }

                if (users > 1)
                {
                    _borrowedConnections[communicationReference] = users - 1;
                    return;
                }

                _borrowedConnections.Remove(communicationReference);
                Channel.Disconnect(CreateDisconnectRequest(communicationReference));
            }
        }

        private FdtList<TransactionResponse> Transact(FdtList<TransactionRequest> requests, Guid communicationReference)
        {
            if (requests == null)
            {
                throw new ArgumentNullException("requests");
            }

            lock (_sync)
            {
                if (communicationReference == Guid.Empty
                    || (communicationReference != _frameConnection && !_borrowedConnections.ContainsKey(communicationReference)))
                {
                    throw new FdtOperationFailedException("No open connection " + communicationReference + ".");
                }
            }

            FdtList<TransactionResponse> answers = Channel.Transact(communicationReference, requests) ?? new FdtList<TransactionResponse>();

            // Pair each request with the answer carrying its Id; requests without a (unique) Id
            // take the answer at their position.
            var responses = new FdtList<TransactionResponse>();
            var used = new bool[answers.Count];
            for (int i = 0; i < requests.Count; i++)
            {
                TransactionResponse response = null;
                string id = requests[i].Id;
                if (id != null)
                {
                    for (int j = 0; j < answers.Count; j++)
                    {
                        if (!used[j] && answers[j] != null && answers[j].Id == id)
                        {
                            used[j] = true;
                            response = answers[j];
                            break;
                        }
                    }
                }

                if (response == null && i < answers.Count && !used[i])
                {
                    used[i] = true;
                    response = answers[i];
                }

                if (response == null)
                {
                    throw new FdtOperationFailedException("The device gave no answer to transaction " + (id ?? i.ToString()) + ".");
                }

                responses.Add(response);
            }

            return responses;
        }

        #endregion Methods
    }
}
