// Stand-in for the DTM framework's parameter exposure (SydaRio.DtmManager.ParameterExposure): data sources, instance and device data, UI message routing and handlers.
//
// Entry points for the frame (names chosen here):
//   InstanceDataBase / DeviceDataBase: BeginGetDataInfo/EndGetDataInfo, BeginRead/EndRead, BeginWrite/EndWrite.
//   UserInterfaceConnectorBase: SendMessage(functionId, request[, progress]) -> response, HasUiFunctionExecuted(functionId).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.ParameterExposure
{
    /// <summary>Where a user interface reads parameter values from.</summary>
    public enum DataSource
    {
        /// <summary>The values the DTM holds (last read or stored).</summary>
        Cache,
        /// <summary>Read from the device.</summary>
        Device
    }

    /// <summary>Device access shared by the exposure classes: parameter reads and writes through a <see cref="CommunicationJob"/>.</summary>
    internal static class DeviceAccess
    {
        /// <summary>True if <paramref name="source"/> asks for values read from the device.</summary>
        public static bool IsDeviceSource(DataSource source)
        {
            return source == DataSource.Device;
        }

        /// <summary>The value of a parameter as invariant text.</summary>
        public static string ValueText(IParameter parameter)
        {
            return parameter.TryGetValue<string>(ParameterBase.ValuePropertyId, null);
        }

        /// <summary>Reads the parameters from the device into the online data set.</summary>
        public static void ReadFromDevice(DeviceModelBase deviceModel, IEnumerable<string> parameterIds)
        {
            IWorkingCopy workingCopy = deviceModel.OnlineDataset.CreateWorkingCopy();
            var job = new CommunicationJob(deviceModel, workingCopy, DtmOperationExecutionType.Synchronous, new ResourceToken("ReadParameters"));
            int count = 0;
            foreach (string id in parameterIds.Distinct())
            {
                var parameter = workingCopy.ParameterAccess.GetParameter(id) as ParameterBase;
                if (parameter != null && parameter.IsReadable)
                {
                    job.AddReadRequest(new ParameterReadRequest { ParameterId = id });
                    count++;
                }
            }
            if (count == 0)
            {
                return;
            }
            job.EndExecute(job.BeginExecute(null, null, null));
            workingCopy.ApplyChanges();
        }

        /// <summary>
        /// Writes the changed parameters of a working copy over the online data set to the device, then applies the
        /// copy (values and the error information the write left) to the online data set.
        /// </summary>
        public static void WriteToDevice(DeviceModelBase deviceModel, IWorkingCopy workingCopy)
        {
            var job = new CommunicationJob(deviceModel, workingCopy, DtmOperationExecutionType.Synchronous, new ResourceToken("WriteParameters"));
            int count = 0;
            foreach (IParameter parameter in workingCopy.ParameterAccess.AllParameters.Where(p => p.IsDirty))
            {
                IParameter original = deviceModel.OnlineDataset.ParameterAccess.GetParameter(parameter.Id);
                string unit = original.TryGetValue<ResourceToken>(ParameterBase.UnitPropertyId, null)?.ToString();
                job.AddWriteRequest(new ParameterWriteRequest
                {
                    ParameterId = parameter.Id,
                    ParameterOriginalValue = new ParameterDescription(parameter.Id, ValueText(original), unit)
                });
                count++;
            }
            if (count > 0)
            {
                job.EndExecute(job.BeginExecute(null, null, null));
            }
            workingCopy.ApplyChanges();
        }
    }

    /// <summary>
    /// Common part of the FDT data access of a DTM: the parameters of one data set as data items, read and written by id
    /// (values as invariant text).
    /// </summary>
    public abstract class DataAccessBase
    {
        /// <summary>Initializes a new instance.</summary>
        protected DataAccessBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
        {
            DeviceModel = deviceModel;
            ExecutionType = executionType;
        }

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Gets how operations are run.</summary>
        protected DtmOperationExecutionType ExecutionType { get; }

        /// <summary>The data set whose parameters are exposed.</summary>
        protected abstract ParameterModelCore Dataset { get; }

        #region Frame entry points

        /// <summary>Starts reading the description of the data items.</summary>
        public IAsyncResult BeginGetDataInfo(AsyncCallback callback, ProgressCallback progress, object asyncState)
        {
            var operation = new ManualDtmOperation<DataInfo>("GetDataInfo", op => Guard(op, () => GetDataInfo(op, op.CancellationToken, progress)), callback, asyncState);
            FrameworkOperations.Start(DeviceModel?.DtmComponent, "DataAccess", operation, ExecutionType);
            return operation;
        }

        /// <summary>Waits for the description of the data items.</summary>
        public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<DataInfo>.End(asyncResult);
        }

        /// <summary>Starts reading data items.</summary>
        public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, AsyncCallback callback, ProgressCallback<FdtList<ResponseInfo>> progress, object asyncState)
        {
            var operation = new ManualDtmOperation<FdtList<ResponseInfo>>("Read", op => Guard(op, () => Read(op, op.CancellationToken, readRequests, progress)), callback, asyncState);
            FrameworkOperations.Start(DeviceModel?.DtmComponent, "DataAccess", operation, ExecutionType);
            return operation;
        }

        /// <summary>Waits for the read values.</summary>
        public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        /// <summary>Starts writing data items.</summary>
        public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, AsyncCallback callback, ProgressCallback<FdtList<ResponseInfo>> progress, object asyncState)
        {
            var operation = new ManualDtmOperation<FdtList<ResponseInfo>>("Write", op => Guard(op, () => Write(op, op.CancellationToken, writeRequests, progress)), callback, asyncState);
            FrameworkOperations.Start(DeviceModel?.DtmComponent, "DataAccess", operation, ExecutionType);
            return operation;
        }

        /// <summary>Waits for the write results.</summary>
        public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<FdtList<ResponseInfo>>.End(asyncResult);
        }

        private static void Guard(ManualDtmOperation operation, Action body)
        {
            try
            {
                body();
            }
            catch (Exception e)
            {
                operation.SetException(e);
            }
        }

        #endregion

        #region Overridable operations

        /// <summary>Describes the data items: one per parameter of the data set.</summary>
        protected virtual void GetDataInfo(ManualDtmOperation<DataInfo> operation, DtmOperationCancellationToken cancellationToken, ProgressCallback progress)
        {
            var info = new DataInfo();
            foreach (IParameter parameter in Dataset.ParameterAccess.AllParameters)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var typed = parameter as ParameterBase;
                DataAccessContract.AddItem(info, parameter.Id,
                    parameter.TryGetValue<ResourceToken>(ParameterBase.LabelPropertyId, null)?.ToString(),
                    typed?.ValueType.Name,
                    parameter.TryGetValue<ResourceToken>(ParameterBase.UnitPropertyId, null)?.ToString(),
                    typed != null && !IsWritable(typed));
            }
            operation.SetResult(info);
        }

        /// <summary>Reads data items: one response per request, with the value or an error.</summary>
        protected virtual void Read(ManualDtmOperation<FdtList<ResponseInfo>> operation, DtmOperationCancellationToken cancellationToken,
            FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progressCallback)
        {
            var requests = readRequests ?? new FdtList<ReadRequest>();
            BeforeRead(requests.Select(DataAccessContract.GetId).Where(id => Dataset.ParameterAccess.GetParameter(id) != null).ToList());
            var responses = new FdtList<ResponseInfo>();
            foreach (ReadRequest request in requests)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string id = DataAccessContract.GetId(request);
                IParameter parameter = Dataset.ParameterAccess.GetParameter(id);
                responses.Add(parameter == null
                    ? DataAccessContract.CreateResponse(id, null, "Unknown data item.")
                    : DataAccessContract.CreateResponse(id, DeviceAccess.ValueText(parameter), ErrorText(parameter)));
            }
            operation.SetResult(responses);
        }

        /// <summary>Writes data items: sets the values in a working copy, stores it, and answers one response per request.</summary>
        protected virtual void Write(ManualDtmOperation<FdtList<ResponseInfo>> operation, DtmOperationCancellationToken cancellationToken,
            FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progressCallback)
        {
            IWorkingCopy workingCopy = Dataset.CreateWorkingCopy();
            var errors = new Dictionary<WriteRequest, string>();
            foreach (WriteRequest request in writeRequests ?? new FdtList<WriteRequest>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var parameter = workingCopy.ParameterAccess.GetParameter(DataAccessContract.GetId(request)) as ParameterBase;
                if (parameter == null)
                {
                    errors[request] = "Unknown data item.";
                    continue;
                }
                if (!IsWritable(parameter))
                {
                    errors[request] = "The data item is read only.";
                    continue;
                }
                try
                {
                    parameter.SetValue(DataAccessContract.GetValue(request));
                    if (!parameter.IsValid)
                    {
                        errors[request] = parameter.ValidationError?.ToString() ?? "Invalid value.";
                    }
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    errors[request] = e.Message;
                }
            }
            if (errors.Count == 0)
            {
                Store(workingCopy);
            }
            var responses = new FdtList<ResponseInfo>();
            foreach (WriteRequest request in writeRequests ?? new FdtList<WriteRequest>())
            {
                string id = DataAccessContract.GetId(request);
                IParameter parameter = Dataset.ParameterAccess.GetParameter(id);
                string error;
                if (!errors.TryGetValue(request, out error) && errors.Count > 0)
                {
                    error = "Not written: other data items of the request are invalid.";
                }
                responses.Add(DataAccessContract.CreateResponse(id, parameter == null ? null : DeviceAccess.ValueText(parameter),
                    error ?? (parameter == null ? null : ErrorText(parameter))));
            }
            operation.SetResult(responses);
        }

        #endregion

        #region Data set specifics

        /// <summary>Called before values are read (device data reads the device here).</summary>
        protected virtual void BeforeRead(IList<string> parameterIds)
        {
        }

        /// <summary>Stores a working copy with valid changes into the data set.</summary>
        protected abstract void Store(IWorkingCopy workingCopy);

        /// <summary>True if the data item may be written.</summary>
        protected virtual bool IsWritable(ParameterBase parameter)
        {
            return parameter.IsEditable;
        }

        /// <summary>The error text a parameter carries, or null.</summary>
        protected virtual string ErrorText(IParameter parameter)
        {
            return null;
        }

        #endregion
    }

    /// <summary>Base of the instance data exposure: the offline data set, stored with the project.</summary>
    public abstract class InstanceDataBase : DataAccessBase
    {
        /// <summary>Initializes a new instance.</summary>
        protected InstanceDataBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
            : base(deviceModel, executionType)
        {
        }

        /// <inheritdoc />
        protected override ParameterModelCore Dataset => DeviceModel.OfflineDataset;

        /// <inheritdoc />
        protected override void Store(IWorkingCopy workingCopy)
        {
            workingCopy.ApplyChanges();
            DeviceModel.SaveOfflineDatasetWithTransaction();
        }
    }

    /// <summary>Base of the device data exposure: values read from and written to the device (through the online data set).</summary>
    public abstract class DeviceDataBase : DataAccessBase
    {
        /// <summary>Initializes a new instance.</summary>
        protected DeviceDataBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
            : base(deviceModel, executionType)
        {
        }

        /// <inheritdoc />
        protected override ParameterModelCore Dataset => DeviceModel.OnlineDataset;

        /// <inheritdoc />
        protected override void BeforeRead(IList<string> parameterIds)
        {
            DeviceAccess.ReadFromDevice(DeviceModel, parameterIds);
        }

        /// <inheritdoc />
        protected override void Store(IWorkingCopy workingCopy)
        {
            DeviceAccess.WriteToDevice(DeviceModel, workingCopy);
        }

        /// <inheritdoc />
        protected override bool IsWritable(ParameterBase parameter)
        {
            return parameter.IsEditable && parameter.IsWritable;
        }

        /// <inheritdoc />
        protected override string ErrorText(IParameter parameter)
        {
            return parameter.TryGetValue<string>(ParameterBase.ErrorInfoPropertyId, null);
        }
    }

    /// <summary>
    /// Base of the handlers of a UI function's messages. Handles the standard page protocol: page registration (one working
    /// copy per page), control data (values of a page's parameters) and applying or undoing a page's changes.
    /// </summary>
    public abstract class UiMessageHandlerBase
    {
        private readonly Dictionary<string, IWorkingCopy> _workingCopies = new Dictionary<string, IWorkingCopy>();
        private readonly object _sync = new object();

        /// <summary>Initializes a new instance.</summary>
        protected UiMessageHandlerBase(DeviceModelBase deviceModel, OperationMode operationMode)
        {
            DeviceModel = deviceModel;
            OperationMode = operationMode;
        }

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Gets how the user interface works with the data sets.</summary>
        protected OperationMode OperationMode { get; }

        /// <summary>The data set the pages of this UI function edit.</summary>
        protected abstract ParameterModelCore Dataset { get; }

        /// <summary>Entry of the connector: handles one request.</summary>
        internal DtmResponseMessage HandleRequest(DtmRequestMessage request, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback)
        {
            return ProcessRequest(request, progressCallback);
        }

        /// <summary>
        /// Handles a request: the standard page messages here; derived handlers handle their own messages first and pass
        /// the rest on. Unknown requests get an <see cref="ErrorResponse"/>.
        /// </summary>
        protected virtual DtmResponseMessage ProcessRequest(DtmRequestMessage request, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback)
        {
            if (request is RegisterPageRequest register)
            {
                RegisterPage(register.PageId);
                return new RegisterPageResponse { PageId = register.PageId };
            }
            try
            {
                if (request is GetControlDataRequest controlData)
                {
                    return GetControlData(controlData);
                }
                if (request is SetControlDataRequest setControlData)
                {
                    return SetControlData(setControlData);
                }
                if (request is ApplyChangesRequest apply)
                {
                    return ApplyChanges(apply);
                }
            }
            catch (Exception e) when (!(e is ArgumentNullException))
            {
                // A failed device access is reported to the user interface, not thrown across the message channel.
                DeviceModel?.DtmComponent?.Logger?.LogError(this, e, "UI request " + request.GetType().Name + " failed.");
                return new ErrorResponse(e.Message);
            }
            return new ErrorResponse(string.Format(CultureInfo.InvariantCulture, "The request {0} is not supported.",
                request == null ? "(null)" : request.GetType().Name));
        }

        /// <summary>Returns the working copy of a registered page, or null.</summary>
        protected IWorkingCopy GetWorkingCopy(string pageId)
        {
            lock (_sync)
            {
                IWorkingCopy workingCopy;
                return pageId != null && _workingCopies.TryGetValue(pageId, out workingCopy) ? workingCopy : null;
            }
        }

        /// <summary>Returns the working copies of all registered pages.</summary>
        protected IEnumerable<IWorkingCopy> GetAllWorkingCopies()
        {
            lock (_sync)
            {
                return _workingCopies.Values.ToList();
            }
        }

        /// <summary>Creates the working copy of a page (once per page id).</summary>
        protected IWorkingCopy RegisterPage(string pageId)
        {
            if (pageId == null)
            {
                throw new ArgumentNullException(nameof(pageId));
            }
            lock (_sync)
            {
                IWorkingCopy workingCopy;
                if (!_workingCopies.TryGetValue(pageId, out workingCopy))
                {
                    workingCopy = Dataset.CreateWorkingCopy();
                    _workingCopies.Add(pageId, workingCopy);
                }
                return workingCopy;
            }
        }

        /// <summary>Reads the device values of the parameters into the data set (online handlers).</summary>
        protected virtual void ReadFromDevice(IList<string> parameterIds)
        {
        }

        /// <summary>Stores the changes of a working copy: written to the device (online) or committed (offline).</summary>
        protected abstract void Commit(IWorkingCopy workingCopy);

        private DtmResponseMessage GetControlData(GetControlDataRequest request)
        {
            // A page that did not register itself gets its working copy on its first control data request.
            IWorkingCopy workingCopy = request.PageId == null ? null : GetWorkingCopy(request.PageId) ?? RegisterPage(request.PageId);
            if (workingCopy == null)
            {
                return new ErrorResponse("A control data request needs a page id.");
            }
            List<string> ids = request.ParameterIds != null && request.ParameterIds.Count > 0
                ? request.ParameterIds
                : workingCopy.ParameterAccess.AllParameters.Select(p => p.Id).ToList();
            if (DeviceAccess.IsDeviceSource(request.DataSource))
            {
                ReadFromDevice(ids.Where(id => workingCopy.ParameterAccess.GetParameter(id) != null).ToList());
            }
            var response = new GetControlDataResponse { PageId = request.PageId };
            foreach (string id in ids)
            {
                IParameter parameter = workingCopy.ParameterAccess.GetParameter(id);
                if (parameter != null)
                {
                    response.ParameterUiInfos.Add(CreateUiInfo(parameter));
                }
            }
            return response;
        }

        private DtmResponseMessage SetControlData(SetControlDataRequest request)
        {
            IWorkingCopy workingCopy = request.PageId == null ? null : GetWorkingCopy(request.PageId) ?? RegisterPage(request.PageId);
            if (workingCopy == null)
            {
                return new ErrorResponse("A control data request needs a page id.");
            }
            var response = new GetControlDataResponse { PageId = request.PageId };
            foreach (ParameterUiInfo info in request.ParameterUiInfos ?? new List<ParameterUiInfo>())
            {
                var parameter = workingCopy.ParameterAccess.GetParameter(info.ParameterId) as ParameterBase;
                if (parameter == null)
                {
                    continue;
                }
                if (parameter.IsEditable)
                {
                    parameter.SetValue(info.SerializedValue?.Deserialize());
                }
                response.ParameterUiInfos.Add(CreateUiInfo(parameter));
            }
            return response;
        }

        private static ParameterUiInfo CreateUiInfo(IParameter parameter)
        {
            var typed = parameter as ParameterBase;
            return new ParameterUiInfo
            {
                ParameterId = parameter.Id,
                SerializedValue = SerializedValue.From(parameter.TryGetValue<object>(ParameterBase.ValuePropertyId, null)),
                Label = parameter.TryGetValue<ResourceToken>(ParameterBase.LabelPropertyId, null),
                Unit = parameter.TryGetValue<ResourceToken>(ParameterBase.UnitPropertyId, null),
                IsValid = typed == null || typed.IsValid,
                ValidationError = parameter.TryGetValue<ResourceToken>(ParameterBase.ValidationErrorPropertyId, null),
                IsInsecure = parameter.TryGetValue(ParameterBase.InsecurePropertyId, false),
                IsEditable = typed == null || typed.IsEditable,
                Visible = typed == null || typed.Visible,
                IsDirty = parameter.IsDirty,
                ErrorInfo = parameter.TryGetValue<string>(ParameterBase.ErrorInfoPropertyId, null)
            };
        }

        private DtmResponseMessage ApplyChanges(ApplyChangesRequest request)
        {
            var workingCopies = new List<IWorkingCopy>();
            if (OperationMode == OperationMode.Online || OperationMode == OperationMode.Offline)
            {
                // Pages of these modes share one apply: all registered pages are applied or undone together.
                workingCopies.AddRange(GetAllWorkingCopies());
            }
            else
            {
                IWorkingCopy workingCopy = GetWorkingCopy(request.PageId);
                if (workingCopy == null)
                {
                    return new ErrorResponse(string.Format(CultureInfo.InvariantCulture, "A page with id {0} has not been registered.", request.PageId));
                }
                workingCopies.Add(workingCopy);
            }
            foreach (IWorkingCopy workingCopy in workingCopies)
            {
                if (request.Apply)
                {
                    if (workingCopy.IsDirty)
                    {
                        Commit(workingCopy);
                    }
                }
                else
                {
                    workingCopy.UndoChanges();
                }
            }
            return new ApplyChangesResponse { Apply = request.Apply };
        }
    }

    /// <summary>Base of the message handler of an online UI function: pages edit the online data set; apply writes to the device.</summary>
    public abstract class OnlineUiMessageHandlerBase : UiMessageHandlerBase
    {
        /// <summary>Initializes a new instance.</summary>
        protected OnlineUiMessageHandlerBase(DeviceModelBase deviceModel) : base(deviceModel, OperationMode.Online)
        {
        }

        /// <inheritdoc />
        protected override ParameterModelCore Dataset => DeviceModel.OnlineDataset;

        /// <inheritdoc />
        protected override void ReadFromDevice(IList<string> parameterIds)
        {
            DeviceAccess.ReadFromDevice(DeviceModel, parameterIds);
        }

        /// <inheritdoc />
        protected override void Commit(IWorkingCopy workingCopy)
        {
            DeviceAccess.WriteToDevice(DeviceModel, workingCopy);
        }
    }

    /// <summary>Base of the message handler of an offline UI function: pages edit the offline data set; apply stores it.</summary>
    public abstract class OfflineUiMessageHandlerBase : UiMessageHandlerBase
    {
        /// <summary>Initializes a new instance.</summary>
        protected OfflineUiMessageHandlerBase(DeviceModelBase deviceModel) : base(deviceModel, OperationMode.Offline)
        {
        }

        /// <inheritdoc />
        protected override ParameterModelCore Dataset => DeviceModel.OfflineDataset;

        /// <inheritdoc />
        protected override void Commit(IWorkingCopy workingCopy)
        {
            workingCopy.ApplyChanges();
            DeviceModel.SaveOfflineDatasetWithTransaction();
        }
    }

    /// <summary>
    /// Routes UI messages to the message handler of their UI function (one handler per function, created on first use).
    /// Requests and responses are handed on by reference, in process; a request whose type is not among the known message
    /// types is refused, as on the frame's channel.
    /// </summary>
    public abstract class UserInterfaceConnectorBase
    {
        private readonly Dictionary<int, UiMessageHandlerBase> _handlers = new Dictionary<int, UiMessageHandlerBase>();
        private readonly HashSet<int> _executedFunctions = new HashSet<int>();
        private readonly object _sync = new object();
        private List<Type> _knownTypes;

        /// <summary>Initializes a new instance.</summary>
        protected UserInterfaceConnectorBase(DeviceModelBase deviceModel)
        {
            DeviceModel = deviceModel;
        }

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Returns true once a message of the UI function has been received.</summary>
        public bool HasUiFunctionExecuted(int functionId)
        {
            lock (_sync)
            {
                return _executedFunctions.Contains(functionId);
            }
        }

        /// <summary>
        /// Frame entry: delivers a request of UI function <paramref name="functionId"/> to its message handler and returns the
        /// answer. A request of a type the connector does not know gets an <see cref="ErrorResponse"/>.
        /// </summary>
        public DtmResponseMessage SendMessage(int functionId, DtmRequestMessage request, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback = null)
        {
            if (request == null || !KnownMessageTypes.Contains(request.GetType()))
            {
                return new ErrorResponse(string.Format(CultureInfo.InvariantCulture, "The message type {0} is not known to the connector.",
                    request == null ? "(null)" : request.GetType().FullName));
            }
            UiMessageHandlerBase handler;
            lock (_sync)
            {
                _executedFunctions.Add(functionId);
                if (!_handlers.TryGetValue(functionId, out handler))
                {
                    handler = CreateMessageHandler(functionId);
                    _handlers.Add(functionId, handler);
                }
            }
            return handler.HandleRequest(request, progressCallback);
        }

        /// <summary>Gets the message types the channel knows (<see cref="GetKnownMessageTypes"/>, asked once).</summary>
        internal IList<Type> KnownMessageTypes
        {
            get
            {
                lock (_sync)
                {
                    return _knownTypes ?? (_knownTypes = GetKnownMessageTypes());
                }
            }
        }

        /// <summary>Returns the message types the channel must know; derived connectors add their own.</summary>
        protected virtual List<Type> GetKnownMessageTypes()
        {
            var types = new List<Type>
            {
                typeof(RegisterPageRequest),
                typeof(RegisterPageResponse),
                typeof(GetControlDataRequest),
                typeof(GetControlDataResponse),
                typeof(SetControlDataRequest),
                typeof(ApplyChangesRequest),
                typeof(ApplyChangesResponse),
                typeof(ErrorResponse),
                typeof(InitializeUploadResponse)
            };
            // Messages may carry FDT transactions (e.g. a Modbus request to run), so the channel knows those too.
            types.AddRange(typeof(TransactionRequest).Assembly.GetTypes().Where(t => !t.IsAbstract
                && (typeof(TransactionRequest).IsAssignableFrom(t) || typeof(TransactionResponse).IsAssignableFrom(t))));
            return types;
        }

        /// <summary>Creates the message handler of a UI function.</summary>
        protected abstract UiMessageHandlerBase CreateMessageHandler(int functionId);
    }
}
