using System;
using System.Collections.Generic;
using System.Globalization;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.HartUniversal.Dtm.ParameterExposure
{
    /// <summary>
    /// The user interface connector of the HART DTM: it knows every UI message of the HART shared
    /// assembly and of the shared library, and hands each UI function's requests to its message
    /// handler.
    /// </summary>
    class UserInterfaceConnector : UserInterfaceConnectorBase
    {
        #region constructors and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInterfaceConnector"/> class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public UserInterfaceConnector(DeviceModelBase deviceModel) : base(deviceModel) { }

        #endregion

        #region methods

        /// <summary>
        /// Creates the supported message types: every UI message of Brasatra.HartDevice.Dtm.Shared and Brasatra.SharedLib.Dtm.
        /// </summary>
        protected override List<Type> GetKnownMessageTypes()
        {
            var messageTypes = base.GetKnownMessageTypes();
            messageTypes.AddRange(new[]
            {
                typeof(ExecuteCommandRequest), typeof(ExecuteCommandResponse),
                typeof(ReadParametersRequest), typeof(ReadParametersResponse),
                typeof(WriteParametersRequest), typeof(WriteParametersResponse),
                typeof(InitDeviceRevisionRequest), typeof(InitDeviceRevisionResponse),
                typeof(InitDiagnosticDeviceRequest), typeof(InitDiagnosticDeviceResponse),
                typeof(ClosingGuiRequest), typeof(ClosingGuiResponse),
                typeof(RegSilTestVmRequest), typeof(RegSilTestVmResponse),
                typeof(UpdateSilTestStatusRequest), typeof(UpdateSilTestStatusResponse),
                typeof(GeneratePdfRequest), typeof(GeneratePdfResponse),
                typeof(PrepBackupTempSilTestRequest), typeof(PrepBackupTempSilTestResponse),
                typeof(RestoreBackupTempSilTestRequest), typeof(RestoreBackupTempSilTestResponse),
                typeof(GetDynamicVarMinAndMaxRequest), typeof(GetDynamicVarMinAndMaxResponse),
                typeof(UpdateLinearParametersRequest), typeof(UpdateLinearParametersResponse),
                typeof(DtmEventEmergency),

                typeof(SavePreferencesRequest), typeof(SavePreferencesResponse),
                typeof(LoadPreferencesRequest), typeof(LoadPreferencesResponse),
                typeof(GetChartDataRequest), typeof(GetChartDataResponse),
                typeof(GetHistoricalChartDataRequest), typeof(SetEmptyChartDataRequest),
                typeof(ExportChartDataRequest), typeof(ExportChartDataResponse),
                typeof(GetLastAlarmsRequest), typeof(GetLastAlarmsResponse),
                typeof(GetUserLogsRequest), typeof(GetUserLogsResponse),
                typeof(ExportUserChangesRequest), typeof(ExportUserChangesResponse),
                typeof(InitDeviceModelResourceRequest), typeof(InitDeviceModelResourceResponse)
            });

            return messageTypes;
        }

        /// <summary>
        /// Creates a message handler for the given function id.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <returns>A <see cref="UiMessageHandlerBase"/> instance.</returns>
        protected override UiMessageHandlerBase CreateMessageHandler(int functionId)
        {
            switch (functionId)
            {
                case (int)LinkedFunctions.OfflineParameters:
                    return new OfflineUiMessageHandler(DeviceModel);
                case (int)LinkedFunctions.OnlineParameters:
                    return new OnlineUiMessageHandler(DeviceModel);
                default:
                    throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Message handler for user interface function (id={0}) is not implemented.", functionId));
            }
        }

        #endregion
    }
}
