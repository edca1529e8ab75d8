using System;
using System.Collections.Generic;
using System.Globalization;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    /// <summary>
    /// The user interface connector enables the user interface negotiation between
    /// the DTM and the UI. Normally this interface is using the web communication service
    /// to send and receive messages, but this interface can be used with every IPC communication
    /// mechanism.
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
        /// Creates the supported message types.
        /// </summary>
        protected override List<Type> GetKnownMessageTypes()
        {
            var messageTypes = base.GetKnownMessageTypes();
            messageTypes.Add(typeof(SavePreferencesRequest));
            messageTypes.Add(typeof(SavePreferencesResponse));
            messageTypes.Add(typeof(LoadPreferencesRequest));
            messageTypes.Add(typeof(LoadPreferencesResponse));

            messageTypes.Add(typeof(GetChartDataRequest));
            messageTypes.Add(typeof(GetChartDataResponse));
            messageTypes.Add(typeof(GetHistoricalChartDataRequest));
            messageTypes.Add(typeof(SetEmptyChartDataRequest));
            messageTypes.Add(typeof(ExportChartDataRequest));
            messageTypes.Add(typeof(ExportChartDataResponse));

            messageTypes.Add(typeof(InitDiagnosticDeviceRequest));
            messageTypes.Add(typeof(InitDiagnosticDeviceResponse));

            messageTypes.Add(typeof(GetUserLogsRequest));
            messageTypes.Add(typeof(GetUserLogsResponse));

            messageTypes.Add(typeof(InitDeviceModelResourceRequest));
            messageTypes.Add(typeof(InitDeviceModelResourceResponse));

            messageTypes.Add(typeof(InitDeviceRevisionRequest));
            messageTypes.Add(typeof(InitDeviceRevisionResponse));

            messageTypes.Add(typeof(ExecuteFunctionRequest));
            messageTypes.Add(typeof(ExecuteFunctionResponse));

            messageTypes.Add(typeof(GetEventArchiveRequest));
            messageTypes.Add(typeof(GetEventArchiveResponse));

            messageTypes.Add(typeof(GetMeasurementArchiveRequest));
            messageTypes.Add(typeof(GetMeasurementArchiveResponse));

            messageTypes.Add(typeof(NotifyCloseDtmRequest));
            messageTypes.Add(typeof(NotifyCloseDtmResponse));

            messageTypes.Add(typeof(ModbusFunctionRequest));
            messageTypes.Add(typeof(ModbusFunctionResponse));
            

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
