// Stand-in for the DTM framework's standard UI messages (SydaRio.DtmManager.DtmUiMessages), written from their callers.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fdt.Dtm;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace SydaRio.DtmManager.DtmUiMessages
{
    /// <summary>How a UI request runs: at once, or on a worker thread, where the user interface does not wait for it.</summary>
    public enum CancellableUiRequest
    {
        /// <summary>Runs at once; the caller waits for the answer.</summary>
        No,
        /// <summary>Runs on a worker thread.</summary>
        Cancellable
    }

    /// <summary>Base of the requests a user interface sends to its DTM; carries the invoke id of the sending UI part.</summary>
    [DataContract]
    public abstract class RequestBase : DtmRequestMessage
    {
        /// <summary>Creates the request for the UI part <paramref name="invokeId"/>.</summary>
        protected RequestBase(Guid invokeId)
        {
            InvokeId = invokeId;
        }

        /// <summary>The id of the sending UI part (page, popup).</summary>
        [DataMember]
        public Guid InvokeId { get; set; }
    }

    /// <summary>Registers a page of a user interface; the DTM keeps a working copy for it.</summary>
    [DataContract]
    public class RegisterPageRequest : RequestBase
    {
        /// <summary>Creates the request.</summary>
        public RegisterPageRequest(Guid invokeId) : base(invokeId)
        {
        }

        /// <summary>The page id.</summary>
        [DataMember]
        public string PageId { get; set; }
    }

    /// <summary>Asks the DTM to apply (or undo) the changes of a page.</summary>
    [DataContract]
    public class ApplyChangesRequest : RequestBase
    {
        /// <summary>Creates the request.</summary>
        public ApplyChangesRequest(Guid invokeId) : base(invokeId)
        {
        }

        /// <summary>The page id.</summary>
        [DataMember]
        public string PageId { get; set; }

        /// <summary>True to apply, false to undo.</summary>
        [DataMember]
        public bool Apply { get; set; }
    }

    /// <summary>Answer to <see cref="ApplyChangesRequest"/>.</summary>
    [DataContract]
    public class ApplyChangesResponse : DtmResponseMessage
    {
        /// <summary>True if the changes were applied, false if undone.</summary>
        [DataMember]
        public bool Apply { get; set; }
    }

    /// <summary>Answer telling the user interface that a request failed.</summary>
    [DataContract]
    public class ErrorResponse : DtmResponseMessage
    {
        /// <summary>Creates the answer.</summary>
        public ErrorResponse(string message)
        {
            Message = message;
        }

        /// <summary>The error text.</summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>The value and state of one parameter as a user interface control shows it.</summary>
    [DataContract]
    public class ParameterUiInfo
    {
        /// <summary>The parameter id.</summary>
        [DataMember]
        public string ParameterId { get; set; }

        /// <summary>The value.</summary>
        [DataMember]
        public SerializedValue SerializedValue { get; set; } = new SerializedValue();

        /// <summary>The label.</summary>
        [DataMember]
        public ResourceToken Label { get; set; }

        /// <summary>The unit.</summary>
        [DataMember]
        public ResourceToken Unit { get; set; }

        /// <summary>True if the value passed validation.</summary>
        [DataMember]
        public bool IsValid { get; set; } = true;

        /// <summary>The validation error, null when valid.</summary>
        [DataMember]
        public ResourceToken ValidationError { get; set; }

        /// <summary>True if the value could not be confirmed by the device.</summary>
        [DataMember]
        public bool IsInsecure { get; set; }

        /// <summary>True if the user may edit the parameter.</summary>
        [DataMember]
        public bool IsEditable { get; set; } = true;

        /// <summary>True if the control is shown.</summary>
        [DataMember]
        public bool Visible { get; set; } = true;

        /// <summary>True if the page's working copy holds a change of this parameter.</summary>
        [DataMember]
        public bool IsDirty { get; set; }

        /// <summary>The error text of the last device access.</summary>
        [DataMember]
        public string ErrorInfo { get; set; }
    }

    /// <summary>Answer carrying the data of a page's controls.</summary>
    [DataContract]
    public class GetControlDataResponse : DtmResponseMessage
    {
        /// <summary>The page id.</summary>
        [DataMember]
        public string PageId { get; set; }

        /// <summary>The data of the controls.</summary>
        [DataMember]
        public List<ParameterUiInfo> ParameterUiInfos { get; set; } = new List<ParameterUiInfo>();
    }

    /// <summary>Answer to the request that starts an upload from the user interface.</summary>
    [DataContract]
    public class InitializeUploadResponse : DtmResponseMessage
    {
        /// <summary>True if the upload was started.</summary>
        [DataMember]
        public bool Started { get; set; }
    }

    /// <summary>Event: the data set of the DTM changed; user interfaces refresh their controls.</summary>
    [DataContract]
    public class OfflineDataUpdateMessage : DtmEventMessage
    {
    }

    /// <summary>Event: the DTM went online.</summary>
    [DataContract]
    public class DtmGoOnlineEventData : DtmEventMessage
    {
    }

    /// <summary>Event: the DTM went online and is connected.</summary>
    [DataContract]
    public class DtmGoConnectedOnlineEventData : DtmEventMessage
    {
    }

    /// <summary>Event: the DTM went offline.</summary>
    [DataContract]
    public class DtmGoOfflineEventData : DtmEventMessage
    {
    }

    /// <summary>Event: the connection to the device was lost.</summary>
    [DataContract]
    public class ConnectionAbortedEventData : DtmEventMessage
    {
    }
}
