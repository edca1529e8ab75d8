// Stand-in for the DTM framework's page view model (SydaRio.DtmManager.Gui.ViewModel), written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.ParameterExposure;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>
    /// Base of a page: its controls (<see cref="ControlData"/>) show parameters of the page's working copy in the DTM
    /// (<see cref="PageId"/>). <see cref="RefreshControlData"/> reads them; a value the user changes in a control is sent
    /// to the working copy at once and written to the device or data set when the changes are applied.
    /// </summary>
    public abstract class PageViewModel : ViewModelElement
    {
        private readonly Guid _invokeId = Guid.NewGuid();
        private DtmUiViewModel _owner;

        /// <summary>The page's controls.</summary>
        public ObservableCollection<ControlViewModel> ControlData { get; } = new ObservableCollection<ControlViewModel>();

        /// <summary>The id of the page (its working copy in the DTM).</summary>
        public string PageId { get; set; }

        /// <summary>The root view model.</summary>
        public DtmUiViewModel DtmUiViewModel => _owner;

        /// <summary>The summary state of the page's parameters.</summary>
        public ParameterState State { get; private set; }

        /// <summary>Connects the page to its root view model and creates its controls.</summary>
        public void Initialize(IDtmUiViewModel dtmUiViewModel)
        {
            _owner = (DtmUiViewModel)dtmUiViewModel;
            _owner.RegisterCustomPage(_invokeId, ReceiveMessage);
            CreateControlData();
            foreach (ParameterControlViewModel control in ControlData.OfType<ParameterControlViewModel>())
            {
                control.PropertyChanged += HandleControlPropertyChanged;
            }
            CustomInitialize();
        }

        /// <summary>Called when the page's view has been loaded.</summary>
        public virtual void PageControlLoaded()
        {
        }

        /// <summary>Called when the page's view has been unloaded.</summary>
        public virtual void PageControlUnloaded()
        {
        }

        /// <summary>The invoke id of the page's requests; their answers come to <see cref="ProcessMessage"/>.</summary>
        public Guid GetInvokeId() => _invokeId;

        /// <summary>
        /// Reads the parameters of the controls that pass <paramref name="predicate"/> (all when null) from
        /// <paramref name="dataSource"/>; the answers go to <paramref name="dtmResponseCallback"/>, or else to
        /// <see cref="DefaultMessageHandler"/>. A cancellable request runs on a worker thread.
        /// </summary>
        public void RefreshControlData(DataSource dataSource = DataSource.Cache, CancellableUiRequest cancellable = CancellableUiRequest.No,
            Func<ControlViewModel, bool> predicate = null, Action<IEnumerable<DtmResponseMessage>> dtmResponseCallback = null)
        {
            var request = new GetControlDataRequest(_invokeId) { PageId = PageId, DataSource = dataSource };
            request.ParameterIds.AddRange(ControlData.Where(c => predicate == null || predicate(c)).OfType<ParameterControlViewModel>().Select(c => c.Id));
            Action refresh = () =>
            {
                DtmResponseMessage response = _owner?.Exchange(request);
                var responses = response == null ? new List<DtmResponseMessage>() : new List<DtmResponseMessage> { response };
                (dtmResponseCallback ?? DefaultMessageHandler)(responses);
            };
            if (cancellable == CancellableUiRequest.No)
            {
                refresh();
            }
            else
            {
                Task.Run(refresh);
            }
        }

        /// <summary>Hands each answer to <see cref="ProcessMessage"/>.</summary>
        public void DefaultMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            foreach (DtmResponseMessage response in responseMessages)
            {
                ProcessMessage(response);
            }
        }

        /// <summary>Recomputes <see cref="State"/> from the controls.</summary>
        public void RefreshPageSummaryState()
        {
            State = ControlData.OfType<ParameterControlViewModel>().Any(c => c.Modified) ? ParameterState.Modified : ParameterState.Initial;
            OnPropertyChanged(nameof(State));
        }

        /// <summary>Creates the page's controls.</summary>
        protected virtual void CreateControlData()
        {
        }

        /// <summary>The page's own initialization.</summary>
        protected virtual void CustomInitialize()
        {
        }

        /// <summary>Handles an answer to a request of the page; control data updates the controls.</summary>
        protected virtual void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            if (dtmResponseMessage is GetControlDataResponse controlData)
            {
                foreach (ParameterUiInfo info in controlData.ParameterUiInfos)
                {
                    GetControlById<ParameterControlViewModel>(info.ParameterId)?.Update(info);
                }
                RefreshPageSummaryState();
            }
        }

        /// <summary>Handles the DTM's events.</summary>
        protected virtual void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
        }

        /// <summary>Returns the control of parameter <paramref name="id"/>.</summary>
        protected T GetControlById<T>(string id) where T : ControlViewModel
        {
            return ControlData.OfType<ParameterControlViewModel>().FirstOrDefault(c => c.Id == id) as T;
        }

        /// <summary>Sends the requests; their answers come to <see cref="ProcessMessage"/>.</summary>
        protected void SendRequestMessages(FdtList<DtmRequestMessage> requestMessages)
        {
            foreach (DtmRequestMessage request in requestMessages)
            {
                DtmResponseMessage response = _owner?.Exchange(request);
                if (response != null)
                {
                    ProcessMessage(response);
                }
            }
        }

        /// <summary>Sends the requests on a worker thread.</summary>
        protected void SendCancellableRequestMessages(FdtList<DtmRequestMessage> requestMessages)
        {
            Task.Run(() => SendRequestMessages(requestMessages));
        }

        /// <summary>The event side of the UI message channel.</summary>
        protected IDtmUiMessaging GetDtmUiMessaging() => _owner?.Component;

        /// <summary>Translates <paramref name="token"/>.</summary>
        protected string TranslateToken(ResourceToken token) => _owner?.TranslateToken(token);

        /// <summary>Logs an exception of <paramref name="source"/>.</summary>
        protected void LogException(string source, Exception exception) => System.Diagnostics.Trace.TraceError("{0}: {1}", source, exception);

        internal void ReceiveMessage(DtmResponseMessage response) => ProcessMessage(response);

        internal void ReceiveEvents(FdtList<DtmEventMessage> eventMessages) => HandleDtmSpecificEvent(eventMessages);

        private void HandleControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var control = (ParameterControlViewModel)sender;
            if (e.PropertyName != "Value" || control.IsUpdating)
            {
                return;
            }
            ParameterUiInfo info = control.GetParameterValue();
            info.ParameterId = info.ParameterId ?? control.Id;
            var request = new SetControlDataRequest(_invokeId) { PageId = PageId };
            request.ParameterUiInfos.Add(info);
            SendRequestMessages(new FdtList<DtmRequestMessage> { request });
        }
    }
}
