using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Modbus;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using SydaRio.DtmManager.FdtIntegration;

namespace SydaRio.DtmManager.Communication
{
    /// <summary>
    /// Runs a Modbus hardware scan by opening a connection, sending two Read Device Identification
    /// requests, mapping the responses to a scan result and closing the connection again.
    /// </summary>
    public class ModbusHardwareInformation : HardwareInformationBase
    {
        #region private constants...
        /// <summary>
        /// Read Device Id code 0x01 requests the basic objects: vendor name, product code and
        /// revision, with object ids 0 to 2.
        /// </summary>
        private const byte BasicDeviceIdentification = 0x01;
        /// <summary>
        /// Read Device Id code 0x02 requests the regular objects; the request built from it starts
        /// at object id 3.
        /// </summary>
        private const byte RegularDeviceIdentification = 0x02;
        #endregion

        protected DeviceModelBase DeviceModel
        {
            get;
            private set;
        }

        /// <summary>
        /// The device model must not be null, because the base constructor call dereferences it
        /// before the body runs.
        /// </summary>
        protected ModbusHardwareInformation(
            DeviceModelBase deviceModel, 
            DtmOperationExecutionType operationExecutionType)
            : base(deviceModel.DtmComponent.DtmOperation, operationExecutionType)
        {
            this.DeviceModel = deviceModel;
        }

        #region protected method overrides...
        /// <summary>Implements the hardware scan.</summary>
        /// <param name="operation">The manual DTM operation.</param>
        /// <param name="cancellationToken">The cancellation token.</param>        
        /// <param name="protocolId">FieldBus protocol (busid) as defined in the FDT XML version 3.0 Annex A.2.1 tables.</param>
        protected override void HardwareScan(
            ManualDtmOperation<DeviceScanInfo> operation, 
            DtmOperationCancellationToken cancellationToken, 
            Guid protocolId, 
            ProgressCallback progressCallback)
        {
            // Progress is reported as 0 before the connection attempt and 100 after it closes, so
            // callers always see a start and an end.
            this.HardwareScanProgress(new ProgressInfo(0), progressCallback);

            // On failure this returns Guid.Empty and the operation already holds the exception,
            // so the scan is skipped and no result is set.
            Guid communicationReference = this.GetConnection(operation, cancellationToken);
            DeviceScanInfo deviceScanInfo = communicationReference == Guid.Empty ? null :
                this.GetHardwareScanResult(operation, communicationReference, cancellationToken, protocolId, progressCallback);

            // Closing here is the normal path; the error paths close through HandleException, and
            // CloseConnection does nothing for Guid.Empty.
            this.CloseConnection(communicationReference);

            this.HardwareScanProgress(new ProgressInfo(100), progressCallback);

            // Provide the scan result; on errors the operation already holds the exception.
            if (deviceScanInfo != null)
            {
                operation.SetResult(deviceScanInfo);
            }
        }
        #endregion

        /// <summary>The method opens a communication channel to a device.</summary>
        /// <param name="operation">The hardware scan operation.</param>
        /// <param name="cancellationToken">The cancellationToken.</param>
        /// <returns>The communication reference.</returns>
        private Guid GetConnection(ManualDtmOperation<DeviceScanInfo> operation, DtmOperationCancellationToken cancellationToken)
        {
            // Guid.Empty stays the value if the connection fails, and CloseConnection uses it to
            // skip closing.
            Guid communicationReference = Guid.Empty;

            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Begin is followed at once by End, so the call blocks until the connection is set
                // up or fails.
                IAsyncResult result =
                    this.DeviceModel.CommunicationProvider.BeginGetConnection(null, null);

                communicationReference = this.DeviceModel.CommunicationProvider.EndGetConnection(result);
            }
            catch (Exception exception)
            {
                this.DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to connect to device.");

                // The exception is not rethrown; it is passed to the operation and Guid.Empty is
                // returned.
                this.HandleException(operation, communicationReference, exception);
            }

            return communicationReference;
        }

        /// <summary>The method returns found DeviceScanInfo, or Null in case of errors.</summary>
        /// <param name="operation">The hardware scan operation.</param>
        /// <param name="communicationReference">The communication reference.</param>
        /// <param name="cancellationToken">The cancellationToken.</param>
        /// <param name="protocolId">FieldBus protocol (busid) as defined in the FDT XML version 3.0 Annex A.2.1 tables.</param> 
        /// <returns>DeviceScanInfo or Null in case of errors.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception is wrapped and propagated to the caller.")]
        private DeviceScanInfo GetHardwareScanResult(
            ManualDtmOperation<DeviceScanInfo> operation, 
            Guid communicationReference, 
            DtmOperationCancellationToken cancellationToken,
            Guid protocolId,
            ProgressCallback progressCallback)
        {
            // Stays null if the request or the mapping throws, so the caller sets no result.
            DeviceScanInfo deviceScanInfo = null;

            try
            {
                // Create requests
                FdtList<TransactionRequest> requests = this.CreateHardwareScanRequests(protocolId);

                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Both identification requests travel in one batch, and progress from it is
                // forwarded to the scan progress callback.
                IAsyncResult result =
                    this.DeviceModel.CommunicationProvider.BeginCommunicationRequest(
                    requests,
                    communicationReference,
                    (ProgressInfo<FdtList<TransactionResponse>> progressInfo, object state) =>
                    {
                        this.CommunicationProgress(progressInfo, progressCallback, state);
                    },
                    null,
                    null);

                FdtList<TransactionResponse> responses =
                    this.DeviceModel.CommunicationProvider.EndCommunicationRequest(result);

                // Convert back to protocol specific server address and create device scan info.
                deviceScanInfo = 
                    this.MapResponsesToDeviceScanInfo(protocolId, responses);
            }
            catch (Exception exception)
            {
                this.DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to communicate with device.");

                this.HandleException(operation, communicationReference, exception);
            }

            return deviceScanInfo;
        }

        /// <summary>The method closes the communication channel to the device.</summary>
        /// <param name="communicationReference">The communication reference.</param>
        private void CloseConnection(Guid communicationReference)
        {
            // A failed connect leaves Guid.Empty, so there is nothing to close.
            if (communicationReference != Guid.Empty)
            {
                try
                {
                    // Pending transactions are aborted so closing does not wait on in-flight
                    // requests.
                    ManualDtmOperation closeConnection = 
                        this.DeviceModel.CommunicationProvider.BeginCloseConnection(communicationReference, null, AbortPendingTransactions.Abort);

                    this.DeviceModel.CommunicationProvider.EndCloseConnection(closeConnection);
                }
                catch (Exception exception)
                {
                    // Errors on close are only logged, so a failure here never hides the exception
                    // that came first.
                    this.DeviceModel.DtmComponent.Logger.LogError(this, exception, "Failed to close the connection.");
                }
            }
        }

        private void CommunicationProgress(
            ProgressInfo<FdtList<TransactionResponse>> progressInfo,
            ProgressCallback progressCallback,
            object asyncState)
        {
            // Only the percent reaches the callback; the message set here is lost because
            // HardwareScanProgress builds a new ProgressInfo.
            ProgressInfo genericProgressInfo = new ProgressInfo(progressInfo.PercentComplete)
                {
                    Message = progressInfo.Message
                };

            this.HardwareScanProgress(genericProgressInfo, progressCallback);
        }

        private void HardwareScanProgress(
            ProgressInfo progressInfo,
            ProgressCallback progressCallback)
        {
            // Call back with progress information if required.
            if (progressCallback != null)
            {
                // Null is passed as the async state, so the state from the communication progress
                // is not forwarded.
                progressCallback(new ProgressInfo(progressInfo.PercentComplete), null);
            }
        }

        /// <summary>The method handles redirection of exceptions to the correct entities.</summary>
        /// <param name="operation">The hardware scan operation.</param>
        /// <param name="communicationReference">The communication reference.</param>
        /// <param name="exception">The exception to handle.</param>
        private void HandleException(ManualDtmOperation<DeviceScanInfo> operation, Guid communicationReference, Exception exception)
        {
            // Close connection if call failed.                    
            this.CloseConnection(communicationReference);

            // The operation is null-checked, but the connection is closed in every case.
            if (operation != null)
            {
                operation.SetException(exception);
            }
        }

        /// <summary>The method creates a list of transaction requests.</summary>
        /// <param name="protocolId">FieldBus protocol (busid) as defined in the FDT XML version 3.0 Annex A.2.1 tables.</param>        
        /// <returns>FdtList of TransactionRequest instances.</returns>
        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",         
            Justification = "The objects are disposed at the call site.")]
        private FdtList<TransactionRequest> CreateHardwareScanRequests(Guid protocolId)
        {
            // Basic identification starting at object id 0 covers vendor, product code and
            // revision.
            ModbusReadDeviceIdentificationRequest basicDeviceRequest = 
                new ModbusReadDeviceIdentificationRequest(BasicDeviceIdentification, 0)
                    {
                        Id = Guid.NewGuid().ToString()
                    };

            // Regular identification starting at object id 3 covers vendor URL, product name,
            // model name and user application name.
            ModbusReadDeviceIdentificationRequest extendedDeviceRequest = 
                new ModbusReadDeviceIdentificationRequest(RegularDeviceIdentification, 3)
                    { 
                        Id = Guid.NewGuid().ToString()
                    };

            // The order basic then regular does not matter to the mapping, which tells responses
            // apart by ReadDeviceIdCode.
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();
            requests.Add(basicDeviceRequest);
            requests.Add(extendedDeviceRequest);

            return requests;
        }

        /// <summary>The method maps the transaction responses into a DeviceScanInfo.</summary>
        /// <param name="protocolId">FieldBus protocol (busid) as defined in the FDT XML version 3.0 Annex A.2.1 tables.</param> 
        /// <param name="responses">FdtList of TransactionResponse instances.</param>
        /// <returns>DeviceScanInfo instance.</returns>
        private DeviceScanInfo MapResponsesToDeviceScanInfo(Guid protocolId, FdtList<TransactionResponse> responses)
        {
            if (responses == null)
            {
                throw new ArgumentNullException("responses");
            }

            string vendorName = string.Empty;
            string productCode = string.Empty;
            string revision = string.Empty;
            string vendorUrl = string.Empty;
            string productName = string.Empty;
            string modelName = string.Empty;
            string userAppName = string.Empty;

            // A field missing from every response stays an empty string. If two responses carry
            // the same code, the later one wins.
            foreach (TransactionResponse response in responses)
            {
                // Responses of other types are skipped.
                var deviceResponse = response as ModbusReadDeviceIdentificationResponse;
                if (deviceResponse != null)
                {
                    if (BasicDeviceIdentification == deviceResponse.ReadDeviceIdCode)
                    {
                        vendorName = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 0);
                        productCode = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 1);
                        revision = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 2);
                    }
                    else if (RegularDeviceIdentification == deviceResponse.ReadDeviceIdCode)
                    {
                        vendorUrl = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 3);
                        productName = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 4);
                        modelName = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 5);
                        userAppName = this.GetIdentificationObjectValue(deviceResponse.ModbusIdentificationObjects, 6);
                    }
                }
            }

            // The scan reports the configured network address, not an address read from the
            // device.
            ModbusDeviceAddress deviceAddress = this.GetDeviceAddress(protocolId);
            ModbusDeviceScanInfo scanInfo = new ModbusDeviceScanInfo(deviceAddress, vendorName, productCode, revision, vendorUrl, productName, modelName, userAppName) 
                { 
                    BusProtocolId = protocolId                    
                };
            return new DeviceScanInfo<ModbusDeviceScanInfo>(scanInfo);
        }        

        /// <summary>Retrieves a string value corresponding to the object id.</summary>
        /// <param name="modbusIdentificationObjects">The object collection.</param>
        /// <param name="objectId">The object id.</param>
        /// <returns>string value.</returns>
        private string GetIdentificationObjectValue(FdtList<ModbusIdentificationObject> modbusIdentificationObjects, byte objectId)
        {
            string objectValue = string.Empty;
            // Returns the value of the first object with this id, or an empty string if none
            // matches. The collection must not be null.
            foreach(var identificationObject in modbusIdentificationObjects)
            {
                if(identificationObject.ObjectId == objectId)
                {
                    objectValue = ConvertByteArrayToAsciiString(identificationObject.ObjectValue);
                    break;
                }
            }

            return objectValue;
        }

        /// <summary>Converts a sequence of byte values in ASCII encoding into a string.</summary>
        /// <param name="values">The enumerable byte values.</param>
        /// <returns>The corresponding string.</returns>
        public static string ConvertByteArrayToAsciiString(IEnumerable<byte> values)
        {
            if (values == null)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();
            foreach (byte value in values)
            {
                // Each byte is decoded on its own, one char per byte; bytes above 0x7F become '?'
                // under the ASCII encoding.
                result.Append(Encoding.ASCII.GetChars(new byte[] { value }));
            }

            return result.ToString();
        }

        private ModbusDeviceAddress GetDeviceAddress(Guid protocolId)
        {
            // Takes the first configured address only; an empty address list throws here.
            DeviceAddress deviceAddress =
                this.DeviceModel.NetworkData.GetAddressInfo(protocolId).DeviceAddresses[0];

            return GetProtocolDeviceAddress(deviceAddress);
        }

        /// <summary>
        /// Returns null for any address type other than the three Modbus variants checked.
        /// </summary>
        private ModbusDeviceAddress GetProtocolDeviceAddress(DeviceAddress deviceAddress)
        {
            ModbusDeviceAddress protocolDeviceAddress = null;

            if (deviceAddress is DeviceAddress<ModbusDeviceSerialAddress>)
            {
                protocolDeviceAddress =
                    ((DeviceAddress<ModbusDeviceSerialAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceTcpAddress>)
            {
                protocolDeviceAddress =
                    ((DeviceAddress<ModbusDeviceTcpAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceAddress>)
            {
                protocolDeviceAddress =
                    ((DeviceAddress<ModbusDeviceAddress>)deviceAddress).ProtocolSpecificDeviceAddress;
            }

            return protocolDeviceAddress;
        }
    }
}
