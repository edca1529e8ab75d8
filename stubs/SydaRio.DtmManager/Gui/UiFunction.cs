// Stand-in for the DTM framework's user interface function base (SydaRio.DtmManager.Gui): the frame-facing side of a DTM UI, written from its callers.
using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using SydaRio.DtmManager.Gui.ViewModel;

namespace SydaRio.DtmManager.Gui
{
    /// <summary>The state of the UI function that owns a root view model.</summary>
    public interface IUiFunctionState
    {
    }

    /// <summary>
    /// The channel between a UI function and its DTM, given by the frame: the DTM type and the UI messages of one UI function.
    /// </summary>
    public class UserInterfaceFunctionComponent : IDtmUiMessaging
    {
        private readonly TypeInfo _typeInfo;
        private readonly Func<DtmRequestMessage, DtmResponseMessage> _sendMessage;

        /// <summary>Creates the channel: <paramref name="sendMessage"/> delivers a request to the DTM and returns its answer.</summary>
        public UserInterfaceFunctionComponent(TypeInfo typeInfo, Func<DtmRequestMessage, DtmResponseMessage> sendMessage)
        {
            _typeInfo = typeInfo;
            _sendMessage = sendMessage;
        }

        /// <inheritdoc />
        public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

        /// <summary>Returns the DTM type.</summary>
        public TypeInfo GetDtmTypeInfo() => _typeInfo;

        /// <summary>Sends a request to the DTM and returns its answer.</summary>
        public DtmResponseMessage SendMessage(DtmRequestMessage request) => _sendMessage(request);

        /// <summary>Delivers events of the DTM to the user interface.</summary>
        public void RaiseDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages) => DtmSpecificEventOccured?.Invoke(eventMessages);
    }

    /// <summary>
    /// Base of a UI function: the frame creates it, sets <see cref="UserInterfaceFunctionComponent"/>, initializes it, asks for
    /// its control and forwards the frame buttons (apply, close, help, custom actions).
    /// </summary>
    public abstract class UiFunctionBase : IUiFunctionState
    {
        /// <summary>The channel to the DTM.</summary>
        public UserInterfaceFunctionComponent UserInterfaceFunctionComponent { get; set; }

        /// <summary>Returns the WPF control of the function.</summary>
        protected abstract object CreateControl();

        /// <summary>Returns the operation mode the frame shows.</summary>
        protected abstract Fdt.Dtm.Ui.UiOperationMode GetOperationMode();

        /// <summary>Called when the control has been loaded by the frame.</summary>
        protected abstract void OnControlLoaded();

        /// <summary>Initializes the function.</summary>
        protected abstract void Initialize(ManualDtmOperation operation, ProgressCallback progress);

        /// <summary>The frame's apply button.</summary>
        protected abstract void HandleApply();

        /// <summary>The frame's close button.</summary>
        protected abstract void HandleClose();

        /// <summary>The frame's help button.</summary>
        protected abstract void HandleHelp();

        /// <summary>A custom action of the frame.</summary>
        protected abstract void HandleCustomAction(int actionId);

        /// <summary>Closes the function.</summary>
        protected abstract void Close(ManualDtmOperation operation, ProgressCallback progress);
    }
}

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>Receives the events the DTM sends to its user interfaces.</summary>
    public delegate void DtmUiEventOccuredEventHandler(FdtList<DtmEventMessage> eventMessages);

    /// <summary>The event side of the UI message channel.</summary>
    public interface IDtmUiMessaging
    {
        /// <summary>Raised for each batch of events the DTM sends.</summary>
        event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;
    }
}

namespace SydaRio.DtmManager.Utils
{
    using System.Windows;
    using System.Windows.Threading;
    using SydaRio.DtmManager.Gui;

    /// <summary>Runs UI function code on the user interface thread.</summary>
    public static class UiThreadExtensions
    {
        /// <summary>Runs <paramref name="action"/> on the UI thread; <paramref name="name"/> names the call for diagnostics.</summary>
        public static void RunOnUiThread(this UiFunctionBase function, Action<object> action, string name)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.Invoke(action, (object)name);
        }
    }
}
