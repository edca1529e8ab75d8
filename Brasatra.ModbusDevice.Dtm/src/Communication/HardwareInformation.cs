using System;
using Brasatra.ModbusDevice.Dtm.Shared;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Modbus;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.ModbusDevice.Dtm.Communication
{
    /// <summary>
    ///     Retrieves hardware identification information from the Device.
    /// </summary>
    public class HardwareInformation : ModbusHardwareInformation
    {
        #region Constants

        private const byte BasicDeviceIdentification = 1;
        /// <summary>
        /// Object ids 0-2 are only read from the basic-category response and ids 3-6 only from the
        /// regular one; a change to either category code changes which fields can be filled.
        /// </summary>
        private const byte RegularDeviceIdentification = 2;

        #endregion

        #region Constructor


        /// <summary>
        ///     Initializes a new instance of the <see cref="T:Brasatra.ModbusDevice.Dtm.Communication.HardwareInformation"/> class.
        /// </summary>
        /// <remarks>
        ///     This constructor defines the type that determines how the DTM's hardware information will be
        ///     uploaded from the device.  This constructor defines the operation type to be automatic.
        /// </remarks>
        /// <param name="deviceModel">An instance of <see cref="T:SydaRio.DtmManager.FdtIntegration.DeviceModelBase"/>.</param>
        public HardwareInformation(DeviceModelBase deviceModel)
            : base(deviceModel, DtmOperationExecutionType.Automatic)
        {
            
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Executes the Device hardware scan operation.
        /// </summary>
        /// <param name="operation">The Device hardware scan operation.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="protocolId">The protocol identifier used to communicate with the device.</param>
        /// <param name="progressCallback">The progress call back.</param>
        protected override void HardwareScan(ManualDtmOperation<DeviceScanInfo> operation, DtmOperationCancellationToken cancellationToken, Guid protocolId, ProgressCallback progressCallback)
        {         
            // Progress is reported at 0 before connecting and at 100 after closing, with
            // communication progress forwarded in between.
            HardwareScanProgress(new ProgressInfo(0), progressCallback);

            // Establish connection to the device.
            Guid communicationReference = GetConnection(operation, cancellationToken);
            if (communicationReference == Guid.Empty)
            {
                HardwareScanProgress(new ProgressInfo(100), progressCallback);
                return;
            }

            // Complete hardware scan.
            DeviceScanInfo deviceScanInfo = GetHardwareScanResult(operation, communicationReference, cancellationToken, protocolId, progressCallback);

            // Close connection to the device.
            CloseConnection(communicationReference);

            // This is also reached after a failed request, because that failure is caught and
            // recorded on the operation rather than rethrown.
            HardwareScanProgress(new ProgressInfo(100), progressCallback);

            // After a failure the result is null and the exception has already been set on the
            // operation by HandleException.
            if (deviceScanInfo != null)
            {
                operation.SetResult(deviceScanInfo);
            }
        }

        #endregion

        #region Private Methods
        
        private FdtList<TransactionRequest> CreateHardwareScanRequests(Guid protocolId)
        {
            // The basic request starts at object 0 and supplies vendor, product code and revision.
            var basicHardwareInformationRequest = new ModbusReadDeviceIdentificationRequest(BasicDeviceIdentification, 0){Id = Guid.NewGuid().ToString()};
            // The second argument is the starting object id. The regular request starts at 3 so
            // its answer covers vendor URL, product name, model name and user application name, the
            // ids read back from it below.
            var regularHardwareInformationRequest = new ModbusReadDeviceIdentificationRequest(RegularDeviceIdentification, 3){Id = Guid.NewGuid().ToString()};

            var requests = new FdtList<TransactionRequest>();
            // Both requests travel in one communication call, so one failure loses both and no
            // partial result is produced.
            requests.Add(basicHardwareInformationRequest);
            requests.Add(regularHardwareInformationRequest);

            return requests;
        }

        /// <summary>
        /// Gets the hardware scan result.
        /// </summary>
        /// <param name="operation">The DTM operation.</param>
        /// <param name="communicationReference">The communication reference.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="protocolId">The protocol identifier.</param>
        /// <param name="progressCallback">The progress callback.</param>
        /// <returns>
        /// Device scan info.
        /// </returns>
        private DeviceScanInfo GetHardwareScanResult(ManualDtmOperation<DeviceScanInfo> operation, Guid communicationReference, DtmOperationCancellationToken cancellationToken, Guid protocolId, ProgressCallback progressCallback)
        {
            // Stays null if the request or the mapping fails, because the catch block does not
            // assign it.
            DeviceScanInfo deviceScanInfo = null;

            try
            {
                var requests = CreateHardwareScanRequests(protocolId);

                // Cancellation is checked once before sending; the throw is caught below, so it
                // reaches the caller through the operation, not as an exception.
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Perform communication.
                var asyncResult = DeviceModel.CommunicationProvider.BeginCommunicationRequest(requests, communicationReference, (progressInfo, state) => CommunicationProgress(progressInfo, progressCallback, state), null, null);
                var responses = DeviceModel.CommunicationProvider.EndCommunicationRequest(asyncResult);
              
                // Retrieve device hardware information.
                deviceScanInfo = MapResponsesToDeviceScanInfo(protocolId, responses);
            }
            catch (Exception exception)
            {               
                // The connection is closed inside HandleException, and HardwareScan closes it
                // again afterwards.
                DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to communicate with device.");

                // Handle exception.
                HandleException(operation, communicationReference, exception);
            }

            return deviceScanInfo;
        }

        /// <summary>
        /// Maps the specified responses to device scan info.
        /// </summary>
        /// <param name="protocolId">The protocol identifier.</param>
        /// <param name="responses">The responses.</param>
        /// <returns>
        /// The device scan info.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the responses parameter is null.</exception>
        private DeviceScanInfo MapResponsesToDeviceScanInfo(Guid protocolId, FdtList<TransactionResponse> responses)
        {
            if (responses == null)
            {
                throw new ArgumentNullException("responses");
            }

            // Fields start as empty strings so that a missing response or object yields an empty
            // field rather than null in the scan info.
            string vendorName = string.Empty;
            string productCode = string.Empty;
            string revision = string.Empty;
            string vendorUrl = string.Empty;
            string productName = string.Empty;
            string modelName = string.Empty;
            string userAppName = string.Empty;
     
            foreach (var response in responses)
            {
                var modbusReadDeviceIdentificationResponse = response as ModbusReadDeviceIdentificationResponse;
                if (modbusReadDeviceIdentificationResponse != null)
                {
                    // Responses are matched by category code, not by list position, so the order
                    // in which responses come back does not matter.
                    if (modbusReadDeviceIdentificationResponse.ReadDeviceIdCode == BasicDeviceIdentification)
                    {
                        vendorName = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 0);
                        productCode = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 1);
                        revision = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 2);
                    }
                    else if (modbusReadDeviceIdentificationResponse.ReadDeviceIdCode == RegularDeviceIdentification)
                    {
                        // These ids are looked up only in the regular response; a device that
                        // returns them in the basic response leaves these fields empty.
                        vendorUrl = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 3);
                        productName = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 4);
                        modelName = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 5);
                        userAppName = GetIdentificationObjectValue(modbusReadDeviceIdentificationResponse.ModbusIdentificationObjects, 6);
                    }
                }
            }

            // The address comes from the stored network data for this protocol, not from the
            // device's reply.
            var modbusDeviceScanInfo = new ModbusDeviceScanInfo(GetDeviceAddress(protocolId), vendorName, productCode, revision, vendorUrl, productName, modelName, userAppName) { BusProtocolId = protocolId };
            var deviceScanInfo = new DeviceScanInfo<ModbusDeviceScanInfo>(modbusDeviceScanInfo);

            return deviceScanInfo;
        }

        /// <summary>
        /// Gets the value of the identification object.
        /// </summary>
        /// <param name="modbusIdentificationObjects">The modbus identification objects.</param>
        /// <param name="objectId">The identification object id requested.</param>
        /// <returns>Returns the requested object value; otherwise empty string. </returns>
        private string GetIdentificationObjectValue(FdtList<ModbusIdentificationObject> modbusIdentificationObjects, byte objectId)
        {
            // If the object is absent the result stays empty; if an id appears more than once, the
            // first match wins.
            string value = string.Empty;

            foreach (var modbusIdentificationObject in modbusIdentificationObjects)
            {
                if (modbusIdentificationObject.ObjectId == objectId)
                {
                    value = ModbusHardwareInformation.ConvertByteArrayToAsciiString(modbusIdentificationObject.ObjectValue);
                    break;
                }
            }

            return value;
        }

        /// <summary>
        ///   Reports the hardware scan progress.
        /// </summary>
        /// <param name="progressInfo"> The progress information.</param>
        /// <param name="progressCallback"> The callback function that is used to send progress information to the Driver/FDT Application.</param>
        private void HardwareScanProgress(ProgressInfo progressInfo, ProgressCallback progressCallback)
        {
            if (progressCallback != null)
            {
                // The callback gets a fresh ProgressInfo that carries only the percentage; a
                // message on the incoming info is not passed on.
                progressCallback(new ProgressInfo(progressInfo.PercentComplete), null);
            }
        }

        private void CommunicationProgress(ProgressInfo<FdtList<TransactionResponse>> progressInfo, ProgressCallback progressCallback, object asyncState)
        {
            // The message is copied here, but HardwareScanProgress passes only the percentage.
            var info = new ProgressInfo(progressInfo.PercentComplete) { Message = progressInfo.Message };
            HardwareScanProgress(info, progressCallback);
        }

        /// <summary>
        /// Closes the connection to the device.
        /// </summary>
        /// <param name="communicationReference">The communication reference.</param>
        private void CloseConnection(Guid communicationReference)
        {
            // An empty reference means no connection was obtained, so there is nothing to close.
            if (communicationReference != Guid.Empty)
            {
                try
                {
                    // Pending transactions are aborted so that closing does not wait on requests
                    // still outstanding.
                    const AbortPendingTransactions abortPendingTransactions = AbortPendingTransactions.Abort;
                   
                    var operation = DeviceModel.CommunicationProvider.BeginCloseConnection(communicationReference, null,  abortPendingTransactions);
                    DeviceModel.CommunicationProvider.EndCloseConnection(operation);
                }
                catch (Exception exception)
                {
                    // Close failures are logged and swallowed so that they do not replace the
                    // original scan result or exception.
                    DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to close the connection.");
                }
            }
        }

        /// <summary>
        /// Gets the connection to the device.
        /// </summary>
        /// <param name="operation">The DTM operation.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// The communication reference.
        /// </returns>
        private Guid GetConnection(ManualDtmOperation<DeviceScanInfo> operation, DtmOperationCancellationToken cancellationToken)
        {
            // Stays empty when connecting fails, which makes the later close calls skip work.
            Guid communicationReference = Guid.Empty;
            
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                //Get connection to the device.
                var deviceOperation = DeviceModel.CommunicationProvider.BeginGetConnection(null, null);
                communicationReference = DeviceModel.CommunicationProvider.EndGetConnection(deviceOperation);
            }
            catch (Exception exception)
            {                
                DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to connect to device.");

                // Handle exception.
                HandleException(operation, communicationReference, exception);
            }

            return communicationReference;
        }
        
        private ModbusDeviceAddress GetDeviceAddress(Guid protocolId)
        {
            // Use the address matching the protocol being used to communicate with the device.
            var deviceAddress = DeviceModel.NetworkData.GetAddressInfo(protocolId).DeviceAddresses[0];
            return GetProtocolDeviceAddress(deviceAddress);
        }

        /// <summary>
        /// Gets the protocol specific Modbus address from a device address.
        /// </summary>
        /// <param name="deviceAddress">The device address.</param>
        /// <returns>The Modbus device address; otherwise null.</returns>
        private ModbusDeviceAddress GetProtocolDeviceAddress(DeviceAddress deviceAddress)
        {
            ModbusDeviceAddress modbusDeviceAddress = null;

            // The serial and TCP types are tested before the plain Modbus type; any other address
            // type gives null.
            if (deviceAddress is DeviceAddress<ModbusDeviceSerialAddress>)
            {
                modbusDeviceAddress = ((DeviceAddress<ModbusDeviceSerialAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceTcpAddress>)
            {
                modbusDeviceAddress = ((DeviceAddress<ModbusDeviceTcpAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceAddress>)
            {
                modbusDeviceAddress = ((DeviceAddress<ModbusDeviceAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }

            return modbusDeviceAddress;
        }

        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="operation">The DTM operation.</param>
        /// <param name="communicationReference">The communication reference.</param>
        /// <param name="exception">The exception.</param>
        private void HandleException(ManualDtmOperation<DeviceScanInfo> operation, Guid communicationReference, Exception exception)
        {
            // Close connection to the device.
            CloseConnection(communicationReference);

            // A null operation still closes the connection; the exception is then only logged.
            if (operation != null)
            {
                operation.SetException(exception);
            }
        }

        #endregion
    }
}
