// Stand-in for the DTM framework's CommunicationJob and TransactionJob (SydaRio.DtmManager.FdtIntegration): the bus-mapping driver of parameter reads and writes, and raw transaction batches.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Fdt;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// Reads or writes parameters of a working copy through the bus-mapping model registered for
    /// the active protocol: asks its job for transactions while it needs more, sends them over
    /// the communication provider, hands the responses back, and finally commits the working copy.
    /// </summary>
    public class CommunicationJob
    {
        #region Fields

        private readonly DeviceModelBase _deviceModel;
        private readonly IWorkingCopy _workingCopy;
        private readonly DtmOperationExecutionType _executionType;
        private readonly List<ParameterReadRequest> _readRequests = new List<ParameterReadRequest>();
        private readonly List<ParameterWriteRequest> _writeRequests = new List<ParameterWriteRequest>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <param name="workingCopy">The working copy the job reads into or writes from.</param>
        /// <param name="executionType">How the job is run.</param>
        /// <param name="name">The title of the job (progress text).</param>
        public CommunicationJob(DeviceModelBase deviceModel, IWorkingCopy workingCopy, DtmOperationExecutionType executionType, ResourceToken name)
        {
            if (deviceModel == null)
            {
                throw new ArgumentNullException("deviceModel");
            }

            if (workingCopy == null)
            {
                throw new ArgumentNullException("workingCopy");
            }

            _deviceModel = deviceModel;
            _workingCopy = workingCopy;
            _executionType = executionType;
            Name = name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the title of the job.</summary>
        public ResourceToken Name { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a parameter to read.
        /// </summary>
        /// <param name="request">The request.</param>
        public void AddReadRequest(ParameterReadRequest request)
        {
            _readRequests.Add(request);
        }

        /// <summary>
        /// Adds a parameter to write.
        /// </summary>
        /// <param name="request">The request.</param>
        public void AddWriteRequest(ParameterWriteRequest request)
        {
            _writeRequests.Add(request);
        }

        /// <summary>
        /// Starts the job.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progress">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending job.</returns>
        public IAsyncResult BeginExecute(AsyncCallback callback, ProgressCallback progress, object asyncState)
        {
            var operation = new ManualDtmOperation("CommunicationJob", op => Execute(op, progress), callback, asyncState);
            FrameworkOperations.Start(_deviceModel.DtmComponent, "CommunicationJob", operation, _executionType);
            return operation;
        }

        /// <summary>
        /// Waits for the job and rethrows its failure.
        /// </summary>
        /// <param name="asyncResult">The pending job.</param>
        public void EndExecute(IAsyncResult asyncResult)
        {
            ManualDtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Requests cancellation; the job stops before its next batch of transactions, undoes the
        /// working copy and fails with an <see cref="OperationCanceledException"/>.
        /// </summary>
        /// <param name="asyncResult">The pending job.</param>
        public void CancelExecute(IAsyncResult asyncResult)
        {
            (asyncResult as ManualDtmOperation)?.Cancel();
        }

        private void Execute(ManualDtmOperation operation, ProgressCallback progress)
        {
            DtmOperationCancellationToken token = operation.CancellationToken;
            var protocols = _deviceModel.NetworkData != null ? _deviceModel.NetworkData.ActiveProtocols : null;
            if (protocols == null || protocols.Count == 0)
            {
                throw new FdtOperationFailedException("No bus protocol is active.");
            }

            Guid protocolId = protocols[0].ProtocolId;
            BusMappingModelBase model = _deviceModel.GetBusMappingModel(protocolId);
            if (model == null)
            {
                throw new FdtOperationFailedException("No bus mapping is registered for protocol " + protocolId + ".");
            }

            IRuntimeInformation runtime = _deviceModel.DtmComponent.RuntimeInformation;
            IBusMappingLogger logger = model.CreateBusMappingLogger(_deviceModel.DtmRootPath, runtime != null ? runtime.DtmSystemTag : Guid.Empty);
            BusMappingJobBase job = model.CreateBusMappingJob(new BusMappingJobBasicInitData(_workingCopy, _readRequests, _writeRequests, logger));
            var typedLogger = logger as BusMappingLogger;
            string title = _deviceModel.ResourceProvider.TranslateToken(Name);

            CommunicationProviderBase provider = _deviceModel.CommunicationProvider;
            Guid reference = provider.EndGetConnection(provider.BeginGetConnection(null, null));
            try
            {
                Report(progress, 0, title, operation.AsyncState);
                while (job.NeedMoreTransactions)
                {
                    token.ThrowIfCancellationRequested();

                    // The job maps against its own request list: the provider may send copies.
                    FdtList<TransactionRequest> requests = job.CreateNextTransactionRequests() ?? new FdtList<TransactionRequest>();
                    FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
                    if (requests.Count > 0)
                    {
                        typedLogger?.LogTransactionRequests(new ReadOnlyCollection<TransactionRequest>(requests));
                        responses = provider.EndCommunicationRequest(provider.BeginCommunicationRequest(requests, reference, null, null, null));
                        typedLogger?.LogTransactionResponses(new ReadOnlyCollection<TransactionResponse>(responses), new ReadOnlyCollection<TransactionRequest>(requests));
                    }

                    job.MapResponses(responses, requests);
                    Report(progress, job.PercentTransactionsCreation, title, operation.AsyncState);
                }

                token.ThrowIfCancellationRequested();
                _workingCopy.ApplyChanges();
            }
            catch
            {
                _workingCopy.UndoChanges();
                throw;
            }
            finally
            {
                try
                {
                    provider.EndCloseConnection(provider.BeginCloseConnection(reference, null, AbortPendingTransactions.DoNotAbort));
                }
                catch (Exception exception)
                {
                    _deviceModel.DtmComponent.Logger?.LogError(this, exception, "Failed to close the connection.");
                }
            }

            Report(progress, 100, title, operation.AsyncState);
            operation.SetCompleted();
        }

        private static void Report(ProgressCallback progress, int percent, string message, object asyncState)
        {
            progress?.Invoke(new ProgressInfo(percent) { Message = message }, asyncState);
        }

        #endregion Methods
    }

    /// <summary>
    /// Sends one batch of raw transactions to the device and returns the responses.
    /// </summary>
    public class TransactionJob
    {
        #region Fields

        private readonly CommunicationProviderBase _communicationProvider;
        private readonly IDtmComponent _dtmComponent;
        private readonly DtmOperationExecutionType _executionType;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="communicationProvider">The provider the transactions go through.</param>
        /// <param name="dtmComponent">The host services.</param>
        /// <param name="executionType">How the job is run.</param>
        public TransactionJob(CommunicationProviderBase communicationProvider, IDtmComponent dtmComponent, DtmOperationExecutionType executionType)
        {
            if (communicationProvider == null)
            {
                throw new ArgumentNullException("communicationProvider");
            }

            _communicationProvider = communicationProvider;
            _dtmComponent = dtmComponent;
            _executionType = executionType;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Starts to send the transactions.
        /// </summary>
        /// <param name="requests">The requests.</param>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progress">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending job.</returns>
        public IAsyncResult BeginExecute(FdtList<TransactionRequest> requests, AsyncCallback callback, ProgressCallback progress, object asyncState)
        {
            var operation = new ManualDtmOperation<FdtList<TransactionResponse>>("TransactionJob", op =>
            {
                CommunicationProviderBase provider = _communicationProvider;
                Guid reference = provider.EndGetConnection(provider.BeginGetConnection(null, null));
                try
                {
                    progress?.Invoke(new ProgressInfo(0), asyncState);
                    FdtList<TransactionResponse> responses = provider.EndCommunicationRequest(provider.BeginCommunicationRequest(requests, reference, null, null, null));
                    progress?.Invoke(new ProgressInfo(100), asyncState);
                    op.SetResult(responses);
                }
                finally
                {
                    provider.EndCloseConnection(provider.BeginCloseConnection(reference, null, AbortPendingTransactions.DoNotAbort));
                }
            }, callback, asyncState);
            FrameworkOperations.Start(_dtmComponent, "TransactionJob", operation, _executionType);
            return operation;
        }

        /// <summary>
        /// Waits for the responses and rethrows a failure.
        /// </summary>
        /// <param name="asyncResult">The pending job.</param>
        /// <returns>The responses in request order.</returns>
        public FdtList<TransactionResponse> EndExecute(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<FdtList<TransactionResponse>>.End(asyncResult);
        }

        #endregion Methods
    }

    /// <summary>
    /// Starts framework operations on the host's operation controller.
    /// </summary>
    internal static class FrameworkOperations
    {
        /// <summary>
        /// Starts an operation: through the host's controller, or on the calling thread when
        /// there is none.
        /// </summary>
        /// <param name="dtmComponent">The host services, may be null.</param>
        /// <param name="group">The operation group.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="executionType">How to run it.</param>
        internal static void Start(IDtmComponent dtmComponent, string group, ManualDtmOperation operation, DtmOperationExecutionType executionType)
        {
            Start(dtmComponent != null ? dtmComponent.DtmOperation : null, group, operation, executionType);
        }

        /// <summary>
        /// Starts an operation: through the given controller, or on the calling thread when there
        /// is none.
        /// </summary>
        /// <param name="controller">The host's operation controller, may be null.</param>
        /// <param name="group">The operation group.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="executionType">How to run it.</param>
        internal static void Start(IDtmOperationController controller, string group, ManualDtmOperation operation, DtmOperationExecutionType executionType)
        {
            if (controller != null)
            {
                controller.Start(group, operation, executionType);
            }
            else
            {
                operation.Execute();
            }
        }
    }
}
