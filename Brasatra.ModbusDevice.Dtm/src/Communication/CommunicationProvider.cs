/*
 * Connects the DTM to a Modbus device and checks that the connected device matches this DTM. A
 * connect request is built from the first active protocol and its first device address. Every
 * outgoing batch is copied first, and private requests are rebuilt as new instances. The device
 * type check sends two identification reads and one holding-register read, then maps the answers
 * to a result. When the register data shows an unexpected data format and the user agrees to
 * change it, the mapping sets addChangeDataFormatRequest and NewReorderedFrame, and
 * CheckDeviceType then sends a second batch that starts with a register write of that frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.Modbus.Utils;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Types;
using System.Windows;
using Brasatra.ModbusDevice.Dtm.Shared;

namespace Brasatra.ModbusDevice.Dtm.Communication
{
    /// <summary>
    /// Holds state between calls: the mapping step writes the change flag and the frame, and
    /// CheckDeviceType reads them after the first batch returns.
    /// </summary>
    class CommunicationProvider : CommunicationProviderBase
    {
        #region members

        //Device Identification data
        private const byte BasicDeviceIdentification = 0x01;
        private const byte RegularDeviceIdentification = 0x02;

        /// <summary>
        /// Set only when the user answers Yes to the data format popup. CheckDeviceType clears it
        /// before it sends the second batch.
        /// </summary>
        private bool addChangeDataFormatRequest = false;

        /// <summary>
        /// The two registers written at 0x154F when a format change is requested. They start as
        /// zeros and are replaced from a four-byte pattern each time a holding-register response
        /// gets past the format check.
        /// </summary>
        ushort[] NewReorderedFrame = new ushort[2];
        #endregion

        #region constructors and destructor

        /// <summary>
        /// Initializes a new instance of the CommunicationProvider(DeviceModelBase deviceModel) class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public CommunicationProvider(DeviceModelBase deviceModel):base(deviceModel)
        {
        }


        #endregion

        #region methods

        /// <summary>
        /// Creates the connect request.
        /// </summary>
        protected override ConnectRequest CreateConnectRequest()
        {
            INetworkData networkData = DeviceModel.NetworkData;
            FdtList<BusCategory> protocols = networkData.ActiveProtocols;
            // If there is no active protocol, no address info or no device address, control falls
            // through to the exception below.
            if (protocols != null && protocols.Count > 0)
            {
                //As the ProtocolId is identical for each addressing type we can use it without any distinction
                Guid protocol = protocols[0].ProtocolId;
                //Addressing info specifies how a device is located in the bus. As the ProtocolId is identical for each addressing type we can use it without any distinction
                AddressInfo addressInfo = networkData.GetAddressInfo(protocol);
                if (addressInfo != null && addressInfo.DeviceAddresses != null && addressInfo.DeviceAddresses.Count > 0)
                {
                    //Device addresses can contain different protocol types, use first 
                    ModbusDeviceAddress protocolDeviceAddress = GetProtocolDeviceAddress(addressInfo.DeviceAddresses[0]);
                    return new ModbusConnectRequest(DeviceModel.DtmComponent.RuntimeInformation.DtmSystemTag, protocol, protocolDeviceAddress);
                }
            }
            throw new FdtOperationFailedException("Invalid device address.");
        }


        /// <summary>
        /// Creates the disconnect request.
        /// </summary>
        protected override DisconnectRequest CreateDisconnectRequest(System.Guid communicationReference)
        {
            return new ModbusDisconnectRequest(communicationReference);
        }

        /// <summary>
        /// Each batch is rebuilt by ConvertRequestsToAvoidIssueInFrameSoft before the base class
        /// sends it, so the caller's list and request objects are not the ones sent.
        /// </summary>
        public override IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> requests, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            return base.BeginCommunicationRequest(ConvertRequestsToAvoidIssueInFrameSoft(requests), communicationReference,
                progress, callback, asyncState);
        }

        //connector of classes doesnt allow to use same GUID more than once in request list.
        //so we created new GUID just for connection
        private FdtList<TransactionRequest> ConvertRequestsToAvoidIssueInFrameSoft(FdtList<TransactionRequest> requests)
        {
            
            // Private requests are recreated with the same Id and PrivateRequest payload. Every
            // other request is added as the same instance, and list order is kept.
            FdtList<TransactionRequest> sofrList=new FdtList<TransactionRequest>();
            foreach (var request in requests)
            {
                if (request is ModbusPrivateRequest)
                {
                    sofrList.Add(
                        new ModbusPrivateRequest
                        {
                            Id = request.Id,
                            PrivateRequest = ((ModbusPrivateRequest)request).PrivateRequest,
                        });
                }
                else
                {
                    sofrList.Add(request);
                }
            }
            return sofrList;
        }

       
        /// <summary>
        /// Runs the device check as a blocking exchange, and sets either a result or an exception
        /// on the operation.
        /// </summary>
        protected override void CheckDeviceType(ManualDtmOperation<DeviceTypeCheckResult> operation, Guid communicationReference)
        {
            IParameter[] allParameters = DeviceModel.OnlineDataset.ParameterAccess.AllParameters;

            ModbusReadDeviceIdentificationRequest reqBasicId = new ModbusReadDeviceIdentificationRequest(BasicDeviceIdentification, 0);
            // The identification requests get fresh unique ids. The holding-register request keeps
            // whatever id its constructor gives it.
            reqBasicId.Id = Guid.NewGuid().ToString();
            // The regular read starts at object id 3, which matches objects 3 to 6 that the
            // mapping reads from its response.
            ModbusReadDeviceIdentificationRequest reqRegularId = new ModbusReadDeviceIdentificationRequest(RegularDeviceIdentification, 0x03);
            reqRegularId.Id = Guid.NewGuid().ToString();
            ModbusReadHoldingRegistersRequest req = new ModbusReadHoldingRegistersRequest(0x154F, 2);
            ModbusWriteMultipleRegistersRequest reqTest3 = new ModbusWriteMultipleRegistersRequest(0x154F, NewReorderedFrame);
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest> { reqBasicId, reqRegularId, req};
            try
            {
                // EndCommunicationRequest is called straight after Begin, so the exchange blocks,
                // and the callbacks are left empty.
                var result = DeviceModel.CommunicationProvider.BeginCommunicationRequest(requests,
                    communicationReference,
                    (ProgressInfo<FdtList<TransactionResponse>> progressInfo, object state) => { },
                    (asyncRes) => { },
                    null);

               
                FdtList<TransactionResponse> responses = DeviceModel.CommunicationProvider.EndCommunicationRequest(result);

                // Besides returning a result, the mapping can set addChangeDataFormatRequest and
                // NewReorderedFrame, so the flag must be checked only after this call.
                DeviceTypeCheckResult deviceInfo = MapResponsesToDeviceInfo(responses);

                if (addChangeDataFormatRequest == true)
                {
                    // The request is rebuilt here so that it carries the frame chosen during the
                    // mapping, not the value the field held when reqTest3 was first created.
                    reqTest3 = new ModbusWriteMultipleRegistersRequest(0x154F, NewReorderedFrame);
                    // The write comes first so that the identification and register reads that
                    // follow it see the device after the format change.
                    FdtList<TransactionRequest> requests2 = new FdtList<TransactionRequest> {reqTest3, reqBasicId, reqRegularId , req};
                    // The flag is cleared before sending, so if the second exchange throws, the
                    // flag is not left set for the next check.
                    addChangeDataFormatRequest = false;
                    result = DeviceModel.CommunicationProvider.BeginCommunicationRequest(requests2,
                 communicationReference,
                 (ProgressInfo<FdtList<TransactionResponse>> progressInfo, object state) => { },
                 (asyncRes) => { },
                 null);

                    responses = DeviceModel.CommunicationProvider.EndCommunicationRequest(result);

                    // The result of the second mapping replaces the first one. The popup does not
                    // appear again, because the first mapping turned off the warning flag after
                    // showing it.
                    deviceInfo = MapResponsesToDeviceInfo(responses);
                }
                operation.SetResult(deviceInfo);
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by the mapping or the popup, is logged and
                // handed to the operation as its exception.
                DeviceModel.DtmComponent.Logger.LogError(this, ex, "Failed to communicate with device.");
                operation.SetException(ex);
            }
        }

        private DeviceTypeCheckResult MapResponsesToDeviceInfo(FdtList<TransactionResponse> responses)
        {
            if (responses == null)
                throw new ArgumentNullException("responses");
            // These defaults stay in place when a response or an identification object is missing.
            string vendorName = string.Empty;
            string productCode = "Empty";
            string firmware = string.Empty;
            string hardwareVersion = string.Empty;
            string productFamily = "Empty";
            string deviceProtocol = string.Empty;
            string productInstanceData = string.Empty;
            foreach (TransactionResponse response in responses)
            {
                ModbusReadDeviceIdentificationResponse devInfoResponse = response as ModbusReadDeviceIdentificationResponse;
                if (devInfoResponse != null)
                {
                    // The basic identification response supplies objects 0 to 2, which become the
                    // vendor, product code and firmware.
                    if (devInfoResponse.ReadDeviceIdCode == BasicDeviceIdentification)
                    {
                        vendorName = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 0);
                        productCode = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 1);
                        firmware = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 2);
                    }
                    else if (devInfoResponse.ReadDeviceIdCode == RegularDeviceIdentification)
                    {
                        // The regular identification response supplies objects 3 to 6.
                        hardwareVersion = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 3);
                        productFamily = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 4);
                        deviceProtocol = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 5);
                        productInstanceData = this.GetIdentificationObjectValue(devInfoResponse.ModbusIdentificationObjects, 6);

                    }
                }
                else if (response is ModbusReadHoldingRegistersResponse)
                {
                    // The concrete DeviceModel is needed for the warning flag. The code assumes
                    // the cast succeeds.
                    DeviceModel myDevicemodel = DeviceModel as DeviceModel;
                    // The register values are split into bytes, and the checks below test single
                    // bytes of that buffer.
                    byte[] TestRegisters = BitOperations.ExtractByteData(
                   DataTypeConverter.ConvertUshortArrayToByteArray((response as ModbusReadHoldingRegistersResponse).RegisterValues), 0, 32);


                    // A value of 0x01 at byte 2 is treated as an accepted format. The popup is
                    // armed again, any pending change is dropped, and the loop moves on to the
                    // next response without returning.
                    if (TestRegisters[2] == 0x01)
                    {
                        myDevicemodel.ShowWarningPopupWhenDataFormatIsNotOk = true;
                        addChangeDataFormatRequest = false;
                        continue;
                    }

                    // Sets the default pattern and the title shown to the user. A match on byte 3
                    // is tested first, then byte 0, and the first match replaces the default.
                    string dataFormatTitle = "AABBCCDD";
                    byte[] DataFormat = { 0x00, 0x01, 0x00 ,0x00  };

                    if (TestRegisters[3] == 0x03) //DCBA
                    {
                        DataFormat = new byte[] { 0x00, 0x00, 0x00, 0x01 };
                        dataFormatTitle = "CCDDAABB";
                    }
                    else if (TestRegisters[0] == 0x02) //BADC
                    {
                        DataFormat = new byte[] { 0x01, 0x00, 0x00, 0x00 };
                        dataFormatTitle = "BBAADDCC";
                    }

                    // The four chosen bytes become the two registers that CheckDeviceType writes
                    // if the user agrees.
                    NewReorderedFrame = DataTypeConverter.ConvertByteArrayToUshortArray(DataFormat);
                    // The popup is shown only while the flag is true. The flag is turned off right
                    // after showing it, and turned on again by an accepted format or by a close
                    // notification.
                    if (myDevicemodel.ShowWarningPopupWhenDataFormatIsNotOk)
                    {
                        string msg1 =
                            "DTM support only Modbus DataFormat DDCCBBAA. If you wish to use this software press YES to set correct data format in Device";

                        string msg2 =
                            string.Format("\r\n\r\nIMPORTANT. If slecting YES remeber to set back Data Format to {0} before device will work in industry loop.", dataFormatTitle);

                        // No is the default answer. Only Yes sets the flag that triggers the
                        // second batch.
                        if (DeviceModel.DtmComponent.FrameApplication.FrameUi.ShowMessageBox(
                                msg1 + msg2,
                            "Modbus data format",
                            MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            addChangeDataFormatRequest = true;
                        }
                        myDevicemodel.ShowWarningPopupWhenDataFormatIsNotOk = false;

                    }

                    // Any response that reaches this line ends the mapping with WrongVendor,
                    // whatever the user answered, and the vendor and product checks are skipped.
                    return DeviceTypeCheckResult.WrongVendor;
                }
            }

            // The DTM's label is what the product code and family are matched against.
            string dtmLabel = DeviceModel.DtmComponent.RuntimeInformation.DtmSystemGuiLabel;
            (DeviceModel as DeviceModel).DeviceRevision = new DeviceRevision(firmware, productCode);

            // The vendor is compared by converting it to upper case and searching for a substring,
            // so letter case and any extra text around the name are ignored.
            if (vendorName.ToUpper().Contains("BRASATRA"))
            {
                // The result is Ok if the label contains either the name mapped from the product
                // code or the product family. Otherwise it is WrongVendor.
                if (dtmLabel.Contains(ConvertIdWithType(productCode))
                    || dtmLabel.Contains(productFamily))
                {
                    return (DeviceTypeCheckResult.Ok);
                }
                else
                {
                    return (DeviceTypeCheckResult.WrongVendor);
                }

            }
            else
            {
                return (DeviceTypeCheckResult.WrongVendor);
            }
        }

        /// <summary>
        /// Maps a product code prefix, made of "ID:" plus four characters and a trailing space, to
        /// a label fragment. Prefixes are tested in order and the first match wins.
        /// </summary>
        private string ConvertIdWithType(string productCode)
        {
            if (productCode.StartsWith("ID:0032 ") || productCode.StartsWith("ID:XXXX "))
            {
                return ("PC-28.Modbus");
            }
            if (productCode.StartsWith("ID:0037 "))
            {
                return ("PR-28.Modbus");
            }
            if (productCode.StartsWith("ID:0044 "))
            {
                return ("SG-25.Modbus");
            }
            if (productCode.StartsWith("ID:0045 "))
            {
                return ("SG-25S.Modbus");
            }
            if (productCode.StartsWith("ID:0068 "))
            {
                return ("PC-28.Modbus-ALW");
            }
            if (productCode.StartsWith("ID:0071 "))
            {
                return ("PR-28.Modbus-ALW");
            }
            if (productCode.StartsWith("ID:0069 "))
            {
                return ("PC-28.Modbus16");
            }
            if (productCode.StartsWith("ID:0070 "))
            {
                return ("PR-28.Modbus16");
            }
            if (productCode.StartsWith("ID:0072 "))
            {
                return ("PC-28.Modbus.ALM");
            }
            if (productCode.StartsWith("ID:0064 "))
            {
                return ("APC-2000ALM");
            }
            if (productCode.StartsWith("ID:0065 "))
            {
                return ("APR-2000ALM");
            }
            if (productCode.StartsWith("ID:0066 "))
            {
                return ("APR-2000ALM/G");
            }

            // Codes without a known prefix are returned unchanged, so the raw code itself is
            // searched for in the label.
            return productCode;

        }


        /// <summary>
        /// Gets the value of the identification object with the given id from the passed collection
        /// </summary>
        /// <param name="modbusIdentificationObjects">Collection in which the value is searched for.</param>
        /// <param name="objectId">Id of the wanted value.</param>
        /// <returns>Value of the identification object with the given id.</returns>
        private string GetIdentificationObjectValue(FdtList<ModbusIdentificationObject> modbusIdentificationObjects, byte objectId)
        {
            // Stays empty when no object has the requested id. The first matching object wins.
            string value = string.Empty;

            // A null collection throws here, because the loop enumerates it directly.
            foreach (ModbusIdentificationObject identificationObject in modbusIdentificationObjects)
            {
                if (identificationObject.ObjectId == objectId)
                {
                    value = ConvertByteArrayToAsciiString(identificationObject.ObjectValue);
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Converts a byte collection to a string using Ascii encoding.
        /// </summary>
        /// <param name="values">Byte collection which should be converted to string.</param>
        /// <returns>Converted string.</returns>
        public static string ConvertByteArrayToAsciiString(IEnumerable<byte> values)
        {
            // A null input gives an empty string rather than an exception.
            if (values == null)
                return string.Empty;

            StringBuilder resultString = new StringBuilder();

            foreach (byte b in values)
            {
                // Each byte is decoded on its own. The standard ASCII encoding turns bytes above
                // 0x7F into '?'.
                resultString.Append(Encoding.ASCII.GetChars(new[] { b }));
            }

            return resultString.ToString();
        }


        /// <summary>
        /// Pulls out the protocol-specific address for serial, TCP or plain Modbus addressing,
        /// tested in that order. Any other address type gives null.
        /// </summary>
        private ModbusDeviceAddress GetProtocolDeviceAddress(DeviceAddress deviceAddress)
        {
            ModbusDeviceAddress modbusDeviceAddress = null;
            if (deviceAddress is DeviceAddress<ModbusDeviceSerialAddress>)
            {
                modbusDeviceAddress = (deviceAddress as DeviceAddress<ModbusDeviceSerialAddress>).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceTcpAddress>)
            {
                modbusDeviceAddress = (deviceAddress as DeviceAddress<ModbusDeviceTcpAddress>).ProtocolSpecificDeviceAddress;
            }
            else if (deviceAddress is DeviceAddress<ModbusDeviceAddress>)
            {
                modbusDeviceAddress = (deviceAddress as DeviceAddress<ModbusDeviceAddress>).ProtocolSpecificDeviceAddress;
            }
            return modbusDeviceAddress;
        }

        #endregion
    }
}
