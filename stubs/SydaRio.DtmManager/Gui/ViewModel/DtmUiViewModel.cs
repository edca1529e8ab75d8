// Stand-in for the DTM framework's root view model of a UI function (SydaRio.DtmManager.Gui.ViewModel), written from its callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>The culture of a user interface, as its popups follow it.</summary>
    public interface ICurrentCultureInfo
    {
        /// <summary>The culture the user interface shows.</summary>
        CultureInfo CurrentCulture { get; }

        /// <summary>Raised when <see cref="CurrentCulture"/> changed.</summary>
        event EventHandler CurrentCultureChanged;
    }

    /// <summary>A root view model as its pages see it.</summary>
    public interface IDtmUiViewModel : ICurrentCultureInfo
    {
        /// <summary>The invoke id of the root view model's own requests.</summary>
        Guid InvokeId { get; }
    }

    /// <summary>
    /// Root view model of a UI function. <see cref="Initialize"/> runs the template methods in this order:
    /// <see cref="CreateResourceTranslators"/>, <see cref="InitializeFdtDataSource"/>, <see cref="CreatePageViewModels"/>,
    /// <see cref="ConfigInitialUpload"/>, <see cref="CustomInitialize"/>; then it sets <see cref="DeviceName"/>.
    /// Requests go to the DTM through the UI function's channel; each answer goes to the page whose invoke id the request
    /// carries, or else to <see cref="ProcessMessages"/>.
    /// </summary>
    public abstract class DtmUiViewModel : ViewModelElement, IDtmUiViewModel, IDisposable
    {
        private readonly ResourceProvider _resourceProvider = new ResourceProvider();
        private readonly Dictionary<Guid, Action<DtmResponseMessage>> _receivers = new Dictionary<Guid, Action<DtmResponseMessage>>();
        private readonly List<Task> _pendingOperations = new List<Task>();
        private UserInterfaceFunctionComponent _component;
        private string _deviceName;
        private CultureInfo _currentCulture = CultureInfo.CurrentUICulture;

        /// <summary>Creates the view model for the UI function <paramref name="uiFunctionState"/>.</summary>
        protected DtmUiViewModel(IUiFunctionState uiFunctionState, OperationMode operationMode)
        {
            OperationMode = operationMode;
            PageSelector = new PageSelectorViewModel();
        }

        /// <summary>Raised after <see cref="SetCulture"/>.</summary>
        public event EventHandler CurrentCultureChanged;

        /// <inheritdoc />
        public Guid InvokeId { get; } = Guid.NewGuid();

        /// <summary>How the user interface works with the data sets.</summary>
        public OperationMode OperationMode { get; }

        /// <summary>The module name of the user interface's own texts (the default module).</summary>
        public string ResourceNameSpace { get; } = string.Empty;

        /// <summary>The page tree.</summary>
        public PageSelectorViewModel PageSelector { get; }

        /// <summary>The device type name the UI shows.</summary>
        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        /// <summary>The culture of the texts.</summary>
        public CultureInfo CurrentCulture => _currentCulture;

        /// <summary>The FDT data source the UI shows.</summary>
        public Fdt.Dtm.Ui.DataSource FdtDataSource { get; private set; }

        /// <summary>True if the DTM uploads the device before the pages show it.</summary>
        public bool IsInitialUploadNeeded { get; private set; }

        /// <summary>The view type shown while the initial upload runs.</summary>
        public Type InitialUploadProgressViewType { get; private set; }

        /// <summary>The view model of the initial upload view.</summary>
        public object InitialUploadProgressViewModel { get; private set; }

        /// <summary>The channel to the DTM.</summary>
        internal UserInterfaceFunctionComponent Component => _component;

        /// <summary>Initializes the view model with the channel of its UI function.</summary>
        public void Initialize(UserInterfaceFunctionComponent component)
        {
            _component = component;
            if (_component != null)
            {
                _component.DtmSpecificEventOccured += HandleDtmSpecificEvent;
            }
            CreateResourceTranslators();
            InitializeFdtDataSource();
            CreatePageViewModels();
            ConfigInitialUpload();
            CustomInitialize();
            DeviceName = _component?.GetDtmTypeInfo()?.ProductName;
        }

        /// <summary>Sends the requests; each answer goes to the page or view model that sent the request.</summary>
        public void SendRequestMessages(FdtList<DtmRequestMessage> requestMessages)
        {
            foreach (DtmRequestMessage request in requestMessages)
            {
                DtmResponseMessage response = _component?.SendMessage(request);
                if (response == null)
                {
                    continue;
                }
                Action<DtmResponseMessage> receiver = null;
                if (request is RequestBase requestBase)
                {
                    lock (_receivers)
                    {
                        _receivers.TryGetValue(requestBase.InvokeId, out receiver);
                    }
                }
                if (receiver != null)
                {
                    receiver(response);
                }
                else
                {
                    ProcessMessages(response);
                }
            }
        }

        /// <summary>The frame's apply button: the DTM applies the changes of every registered page.</summary>
        public void HandleApply()
        {
            var requests = new FdtList<DtmRequestMessage>();
            foreach (PageSelectorItemViewModel node in PageSelector.Nodes.Where(n => n.PageViewModel != null))
            {
                requests.Add(new ApplyChangesRequest(InvokeId) { PageId = node.Id, Apply = true });
            }
            SendRequestMessages(requests);
        }

        /// <summary>The frame's close button.</summary>
        public void HandleClose()
        {
        }

        /// <summary>The frame's help button.</summary>
        public void HandleHelp()
        {
        }

        /// <summary>A custom action of the frame.</summary>
        public void HandleCustomAction(int actionId)
        {
        }

        /// <summary>Ends the work of the view model before its function closes.</summary>
        public void PerformCloseOperation(ProgressCallback progress)
        {
            if (_component != null)
            {
                _component.DtmSpecificEventOccured -= HandleDtmSpecificEvent;
            }
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            lock (_receivers)
            {
                _receivers.Clear();
            }
        }

        /// <summary>Translates <paramref name="token"/> in the current culture.</summary>
        public string TranslateToken(ResourceToken token) => _resourceProvider.TranslateToken(token, _currentCulture);

        /// <summary>Adds the page tree's nodes.</summary>
        protected abstract void CreatePageViewModels();

        /// <summary>Adds the translators of the UI's texts.</summary>
        protected virtual void CreateResourceTranslators()
        {
        }

        /// <summary>Chooses the FDT data source.</summary>
        protected virtual void InitializeFdtDataSource()
        {
        }

        /// <summary>Asks for an initial upload.</summary>
        protected virtual void ConfigInitialUpload()
        {
        }

        /// <summary>The UI's own initialization.</summary>
        protected virtual void CustomInitialize()
        {
        }

        /// <summary>Handles the DTM's events; the pages get them too.</summary>
        protected virtual void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            foreach (PageSelectorItemViewModel node in PageSelector.Nodes.Where(n => n.PageViewModel != null))
            {
                node.PageViewModel.ReceiveEvents(eventMessages);
            }
        }

        /// <summary>Handles an answer to a request of the root view model.</summary>
        protected virtual void ProcessMessages(DtmResponseMessage dtmResponseMessage)
        {
            if (dtmResponseMessage is InitializeUploadResponse initializeUploadResponse)
            {
                HandleInitializeUploadResponse(initializeUploadResponse);
            }
        }

        /// <summary>Handles the answer to the initial upload.</summary>
        protected virtual void HandleInitializeUploadResponse(InitializeUploadResponse initializeUploadResponse)
        {
        }

        /// <summary>Sends the requests on a worker thread, so that a slow device does not block the UI.</summary>
        protected void SendCancellableRequestMessages(FdtList<DtmRequestMessage> requestMessages)
        {
            lock (_pendingOperations)
            {
                _pendingOperations.RemoveAll(task => task.IsCompleted);
                _pendingOperations.Add(Task.Run(() => SendRequestMessages(requestMessages)));
            }
        }

        /// <summary>Waits until the requests sent by <see cref="SendCancellableRequestMessages"/> have been answered.</summary>
        public void WaitForPendingOperations()
        {
            Task[] pending;
            lock (_pendingOperations)
            {
                pending = _pendingOperations.ToArray();
            }
            try
            {
                Task.WaitAll(pending);
            }
            catch (AggregateException)
            {
                // A failed request has ended too; its failure is its sender's.
            }
        }

        /// <summary>Translates a token of the UI's own texts.</summary>
        protected string GuiT(string token) => TranslateToken(new ResourceToken(string.Empty, token));

        /// <summary>Adds a translator of texts.</summary>
        protected void AddResourceTranslator(ResXResourceTranslator translator) => _resourceProvider.RegisterTranslator(translator);

        /// <summary>Sets the FDT data source.</summary>
        protected void SetFdtDataSource(Fdt.Dtm.Ui.DataSource dataSource) => FdtDataSource = dataSource;

        /// <summary>Sets the culture of the texts.</summary>
        protected void SetCulture(CultureInfo culture)
        {
            _currentCulture = culture;
            OnPropertyChanged(nameof(CurrentCulture));
            CurrentCultureChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Logs an exception of <paramref name="source"/>.</summary>
        protected void LogException(string source, Exception exception) => Trace.TraceError("{0}: {1}", source, exception);

        /// <summary>Tells the framework that the DTM must upload the device first.</summary>
        protected void InitialUploadNeeded() => IsInitialUploadNeeded = true;

        /// <summary>Sets the view shown while the initial upload runs.</summary>
        protected void SetInitialUploadProgressView(Type viewType, object viewModel)
        {
            InitialUploadProgressViewType = viewType;
            InitialUploadProgressViewModel = viewModel;
        }

        /// <summary>
        /// Routes the answers to requests carrying <paramref name="invokeId"/> (a page, popup or window of this UI) to
        /// <paramref name="receiver"/>.
        /// </summary>
        public void RegisterCustomPage(Guid invokeId, Action<DtmResponseMessage> receiver)
        {
            lock (_receivers)
            {
                _receivers[invokeId] = receiver;
            }
        }

        /// <summary>Sends one request to the DTM and returns its answer.</summary>
        internal DtmResponseMessage Exchange(DtmRequestMessage request) => _component?.SendMessage(request);
    }
}
