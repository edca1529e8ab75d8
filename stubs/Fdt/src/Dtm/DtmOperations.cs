// Stand-in for the FDT 2.0 asynchronous DTM operation types (ManualDtmOperation, cancellation token, a simple operation controller), written from the product's calls.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

using Fdt.Dtm.CommonComponent.Contract.DtmOperations;

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    /// <summary>
    /// Lets an operation body see whether it has been cancelled.
    /// </summary>
    public class DtmOperationCancellationToken
    {
        private volatile bool _cancellationRequested;

        /// <summary>Gets whether cancellation has been requested.</summary>
        public bool IsCancellationRequested
        {
            get { return _cancellationRequested; }
        }

        /// <summary>
        /// Requests cancellation.
        /// </summary>
        public void Cancel()
        {
            _cancellationRequested = true;
        }

        /// <summary>
        /// Throws an <see cref="OperationCanceledException"/> when cancellation has been requested.
        /// </summary>
        public void ThrowIfCancellationRequested()
        {
            if (_cancellationRequested)
            {
                throw new OperationCanceledException("The DTM operation has been cancelled.");
            }
        }
    }

    /// <summary>
    /// An asynchronous DTM operation that is completed by hand, from any thread. The first
    /// completion (result, success or failure) wins; later ones are ignored.
    /// </summary>
    public class ManualDtmOperation : IAsyncResult
    {
        #region Fields

        private readonly object _sync = new object();
        private readonly ManualResetEvent _completedEvent = new ManualResetEvent(false);
        private readonly AsyncCallback _callback;
        private readonly Action<ManualDtmOperation> _action;
        private Exception _exception;
        private bool _isCompleted;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">The operation name.</param>
        /// <param name="action">The body, run by <see cref="Execute"/>.</param>
        /// <param name="callback">Called once the operation is completed.</param>
        /// <param name="asyncState">The caller state.</param>
        public ManualDtmOperation(string name, Action<ManualDtmOperation> action, AsyncCallback callback, object asyncState)
            : this(name, callback, asyncState)
        {
            _action = action;
        }

        /// <summary>
        /// Initializes a new instance without a body.
        /// </summary>
        /// <param name="name">The operation name.</param>
        /// <param name="callback">Called once the operation is completed.</param>
        /// <param name="asyncState">The caller state.</param>
        protected ManualDtmOperation(string name, AsyncCallback callback, object asyncState)
        {
            Name = name;
            _callback = callback;
            AsyncState = asyncState;
            CancellationToken = new DtmOperationCancellationToken();
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the operation name.</summary>
        public string Name { get; }

        /// <summary>Gets the caller state.</summary>
        public object AsyncState { get; }

        /// <summary>Gets a handle that is set on completion.</summary>
        public WaitHandle AsyncWaitHandle
        {
            get { return _completedEvent; }
        }

        /// <summary>Gets whether the operation completed on the starting thread; always false.</summary>
        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>Gets whether the operation is completed.</summary>
        public bool IsCompleted
        {
            get
            {
                lock (_sync)
                {
                    return _isCompleted;
                }
            }
        }

        /// <summary>Gets the failure, or null.</summary>
        public Exception Exception
        {
            get
            {
                lock (_sync)
                {
                    return _exception;
                }
            }
        }

        /// <summary>Gets the cancellation token of this operation.</summary>
        public DtmOperationCancellationToken CancellationToken { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs the body; a failure of the body completes the operation with that failure.
        /// </summary>
        public void Execute()
        {
            try
            {
                RunAction();
            }
            catch (Exception exception)
            {
                SetException(exception);
            }
        }

        /// <summary>
        /// Requests cancellation of the operation.
        /// </summary>
        public void Cancel()
        {
            CancellationToken.Cancel();
        }

        /// <summary>
        /// Completes the operation successfully.
        /// </summary>
        public void SetCompleted()
        {
            Complete(null, null);
        }

        /// <summary>
        /// Completes the operation with a failure.
        /// </summary>
        /// <param name="ex">The failure.</param>
        public void SetException(Exception ex)
        {
            Complete(ex ?? new ArgumentNullException("ex"), null);
        }

        /// <summary>
        /// Waits for the operation and rethrows its failure.
        /// </summary>
        /// <param name="asyncResult">The operation.</param>
        public static void End(IAsyncResult asyncResult)
        {
            GetOperation(asyncResult).WaitForCompletion();
        }

        /// <summary>
        /// Runs the body given to the constructor.
        /// </summary>
        protected virtual void RunAction()
        {
            if (_action != null)
            {
                _action(this);
            }
        }

        /// <summary>
        /// Completes the operation unless it is already completed.
        /// </summary>
        /// <param name="exception">The failure, or null.</param>
        /// <param name="setResult">Stores the result; run only when this call completes.</param>
        /// <returns>True when this call completed the operation.</returns>
        protected bool Complete(Exception exception, Action setResult)
        {
            lock (_sync)
            {
                if (_isCompleted)
                {
                    return false;
                }

                setResult?.Invoke();
                _exception = exception;
                _isCompleted = true;
            }

            _completedEvent.Set();
            _callback?.Invoke(this);
            return true;
        }

        /// <summary>
        /// Blocks until the operation is completed and rethrows its failure.
        /// </summary>
        protected void WaitForCompletion()
        {
            _completedEvent.WaitOne();
            Exception exception = Exception;
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        /// <summary>
        /// Casts an async result to the operation type.
        /// </summary>
        /// <typeparam name="TOperation">The operation type.</typeparam>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>The operation.</returns>
        protected static TOperation GetOperation<TOperation>(IAsyncResult asyncResult)
            where TOperation : ManualDtmOperation
        {
            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }

            TOperation operation = asyncResult as TOperation;
            if (operation == null)
            {
                throw new ArgumentException("The async result is not a " + typeof(TOperation).Name + ".", "asyncResult");
            }

            return operation;
        }

        private static ManualDtmOperation GetOperation(IAsyncResult asyncResult)
        {
            return GetOperation<ManualDtmOperation>(asyncResult);
        }

        #endregion Methods
    }

    /// <summary>
    /// An asynchronous DTM operation with a result.
    /// </summary>
    /// <typeparam name="T">Type of the result.</typeparam>
    public class ManualDtmOperation<T> : ManualDtmOperation
    {
        private readonly Action<ManualDtmOperation<T>> _action;
        private T _result;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">The operation name.</param>
        /// <param name="action">The body, run by <see cref="ManualDtmOperation.Execute"/>.</param>
        /// <param name="callback">Called once the operation is completed.</param>
        /// <param name="asyncState">The caller state.</param>
        public ManualDtmOperation(string name, Action<ManualDtmOperation<T>> action, AsyncCallback callback, object asyncState)
            : base(name, callback, asyncState)
        {
            _action = action;
        }

        /// <summary>Gets the result (default until completed with one).</summary>
        public T Result
        {
            get { return _result; }
        }

        /// <summary>
        /// Completes the operation with a result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SetResult(T result)
        {
            Complete(null, () => _result = result);
        }

        /// <summary>
        /// Waits for the operation, rethrows its failure, and returns its result.
        /// </summary>
        /// <param name="asyncResult">The operation.</param>
        /// <returns>The result.</returns>
        public static new T End(IAsyncResult asyncResult)
        {
            ManualDtmOperation<T> operation = GetOperation<ManualDtmOperation<T>>(asyncResult);
            operation.WaitForCompletion();
            return operation.Result;
        }

        /// <inheritdoc />
        protected override void RunAction()
        {
            if (_action != null)
            {
                _action(this);
            }
        }
    }

    /// <summary>
    /// A simple operation controller: synchronous operations run on the calling thread, all
    /// others on the thread pool.
    /// </summary>
    public class DtmOperationController : IDtmOperationController
    {
        /// <inheritdoc />
        public void Start(string group, ManualDtmOperation operation, DtmOperationExecutionType executionType)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            if (executionType == DtmOperationExecutionType.Synchronous)
            {
                operation.Execute();
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => operation.Execute());
            }
        }
    }
}
