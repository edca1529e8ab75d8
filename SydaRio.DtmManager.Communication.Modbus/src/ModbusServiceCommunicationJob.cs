/*
 * Collects Modbus service requests and runs them as one asynchronous job over a communication
 * provider, using the Begin/End pattern. BeginExecute wraps DoExecute in a ManualDtmOperation and
 * hands it to the scheduler. DoExecute asks the provider for a connection. GetConnectionCallback
 * turns the queued requests into transaction requests and sends them. CommunicationCallback maps
 * the replies into service responses and completes the operation. The operation object travels
 * through each callback as the async state, so every step can report a failure on it with
 * SetException; the request list is shared between callers and the connection callback under one
 * lock.
 */
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Communication;
using Fdt.Diagnostics;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using SydaRio.DtmManager.DtmUiMessages.Modbus;

namespace SydaRio.DtmManager.Communication.Modbus
{
    public class ModbusServiceCommunicationJob
    {
        /// <summary>
        /// Group name under which the scheduler starts every operation of this job.
        /// </summary>
        private const String CommunicationJobGroup = "CommunicationJob";

        private readonly CommunicationProviderBase _communicationProvider;

        private readonly IDtmOperationController _scheduler;

        /// <summary>
        /// Filled by AddModbusServiceRequest and read by GetConnectionCallback, possibly on
        /// different threads, so both accesses go through _requestsLock.
        /// </summary>
        private readonly List<ModbusServiceRequest> _modbusServiceRequests;

        private readonly object _requestsLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusServiceCommunicationJob" /> class.
        /// </summary>
        /// <param name="communicationProvider">The communication provider.</param>
        /// <param name="scheduler">The scheduler.</param>
        public ModbusServiceCommunicationJob(CommunicationProviderBase communicationProvider, IDtmOperationController scheduler)
        {
            _communicationProvider = communicationProvider;
            _scheduler = scheduler;
            _modbusServiceRequests = new List<ModbusServiceRequest>();
        }

        public void AddModbusServiceRequest(ModbusServiceRequest modbusServiceRequest)
        {
            // Taken so an add cannot race with GetConnectionCallback enumerating the list, which
            // would otherwise throw InvalidOperationException from the enumerator.
            lock (_requestsLock)
            {
                _modbusServiceRequests.Add(modbusServiceRequest);
            }
        }

        /// <summary>
        /// The returned IAsyncResult is the operation itself; hand it to EndExecute to collect the
        /// responses. The lambda captures progress and passes it on to DoExecute.
        /// </summary>
        public IAsyncResult BeginExecute(AsyncCallback callback, ProgressCallback progress, Object asyncState)
        {
            ManualDtmOperation<IEnumerable<ModbusServiceResponse>> operation = new ManualDtmOperation<IEnumerable<ModbusServiceResponse>>("ModbusServiceCommunicationJob", operation0 => DoExecute(operation0, progress), callback, asyncState);
            // FireAndForget lets this call return at once; completion is signalled later through
            // the operation and the caller's callback.
            _scheduler.Start(CommunicationJobGroup, operation, DtmOperationExecutionType.FireAndForget);

            return operation;
        }

        public IEnumerable<ModbusServiceResponse> EndExecute(IAsyncResult asyncResult)
        {
            // Yields what CommunicationCallback stored with SetResult on the same operation;
            // failures from any step were recorded on it with SetException.
            return ManualDtmOperation<IEnumerable<ModbusServiceResponse>>.End(asyncResult);
        }

        /// <summary>
        /// Does the execute.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="progress">The progress.</param>
        private void DoExecute(ManualDtmOperation<IEnumerable<ModbusServiceResponse>> context, ProgressCallback progress)
        {
            try
            {
                // The operation goes in as async state so the connection callback can find it
                // again.
                _communicationProvider.BeginGetConnection(GetConnectionCallback, context);
            }
            catch (Exception exception)
            {
                // Only a synchronous throw from the start call lands here; asynchronous failures
                // are caught in the callbacks.
                context.SetException(exception);
            }
        }

        /// <summary>
        /// Gets the connection callback.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        private void GetConnectionCallback(IAsyncResult asyncResult)
        {
            try
            {
                Guid connectionId = _communicationProvider.EndGetConnection(asyncResult);

                // create transaction requests
                var transactionManager = new ModbusTransactionManager();
                FdtList<TransactionRequest> transactionRequests;
                // CreateTransactionRequests copies each request's ModbusRequest into a new list,
                // so requests added after the lock is released do not change what this job sends.
                lock (_requestsLock)
                {
                    transactionRequests = transactionManager.CreateTransactionRequests(_modbusServiceRequests);
                }

                // asyncResult.AsyncState is the operation passed in DoExecute; forwarding it keeps
                // it reachable in CommunicationCallback.
                _communicationProvider.BeginCommunicationRequest(transactionRequests, connectionId, null, CommunicationCallback, asyncResult.AsyncState);
            }
            catch (Exception exception)
            {
                // The error is recorded only if the state really is the operation.
                var context = asyncResult.AsyncState as ManualDtmOperation<IEnumerable<ModbusServiceResponse>>;
                if (context != null)
                {
                    context.SetException(exception);
                }
            }
        }

        /// <summary>
        /// Communications the callback.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        private void CommunicationCallback(IAsyncResult asyncResult)
        {
            // Read before the try so that both the error path and the success path can complete
            // the same operation.
            var context = asyncResult.AsyncState as ManualDtmOperation<IEnumerable<ModbusServiceResponse>>;
            List<ModbusServiceResponse> responseMessages;
            try
            {
                FdtList<TransactionResponse> transResponses = _communicationProvider.EndCommunicationRequest(asyncResult);

                ModbusTransactionManager transactionManager = new ModbusTransactionManager();
                responseMessages = transactionManager.MapTransactionResponseToResponseMessage(transResponses);
            }
            catch (Exception exception)
            {
                if (context != null)
                {
                    context.SetException(exception);
                }

                // Returning here keeps SetResult from running after SetException.
                return;
            }

            if (context != null)
            {
                context.SetResult(responseMessages);
            }
        }
    }
}
