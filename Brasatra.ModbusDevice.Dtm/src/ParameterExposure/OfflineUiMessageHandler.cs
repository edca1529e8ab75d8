using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    /// <summary>
    /// Handles offline UI messages. Supported offline messages are SaveFile, OpenFile, NewFile, 
    /// PrepareForLocalCommit and PrepareForLocalDiscard. Actually, this class specifies and/or overrides the default behavior of a
    /// DTM in offline mode. It allows to implement custom handling of offline operation messages.
    /// </summary>
    /// <seealso cref="Fdt.Dtm.UiMessage.Offline.SaveFileRequest"/>
    /// <seealso cref="Fdt.Dtm.UiMessage.Offline.OpenFileRequest"/>
    /// <seealso cref="Fdt.Dtm.UiMessage.Offline.NewFileRequest"/>
    /// <seealso cref="Fdt.Dtm.UiMessage.Offline.PrepareForLocalCommitRequest"/>
    /// <seealso cref="Fdt.Dtm.UiMessage.Offline.PrepareForLocalDiscardRequest"/>
    public class OfflineUiMessageHandler : OfflineUiMessageHandlerBase
    {
        public OfflineUiMessageHandler(DeviceModelBase deviceModel) : base(deviceModel)
        {

        }

        /// <summary>
        /// SavePreferences and InitDeviceRevision requests are handled here; all other requests,
        /// including the standard offline ones, go to the base handler.
        /// </summary>
        protected override Fdt.Dtm.DtmResponseMessage ProcessRequest(Fdt.Dtm.DtmRequestMessage request, Fdt.ProgressCallback<Fdt.FdtList<Fdt.Dtm.DtmResponseMessage>> progressCallback)
        {
            if (request is SharedLib.Dtm.DtmUiMessage.SavePreferencesRequest)
            {
                var savePreferencesRequest = (SharedLib.Dtm.DtmUiMessage.SavePreferencesRequest) request;
                return HandleSavePreferencesRequest(savePreferencesRequest);
            }

			if (request is Shared.DtmUiMessage.InitDeviceRevisionRequest)
			{
                // The cast assumes the owning model is this DeviceModel; the revision may be null
                // if it has never been set.
                return new Shared.DtmUiMessage.InitDeviceRevisionResponse {DeviceRevision = ((DeviceModel) DeviceModel).DeviceRevision };
			}


			return base.ProcessRequest(request, progressCallback);
        }

        private SharedLib.Dtm.DtmUiMessage.SavePreferencesResponse HandleSavePreferencesRequest(SharedLib.Dtm.DtmUiMessage.SavePreferencesRequest request)
        {
            // The response carries no result, so it is returned even though SavePreferences gives
            // no status back here.
            new SharedLib.Dtm.XmlOperations().SavePreferences();

            return new SharedLib.Dtm.DtmUiMessage.SavePreferencesResponse();
        }
    }
}
