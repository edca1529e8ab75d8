/*
 * Answers requests from the DTM's online UI by checking the request type and calling a matching
 * handler, and passes unknown types to the base handler. Preferences, chart data, user logs and
 * apply go through one OnlineUiSharedHandling helper. The event and measurement archives are
 * downloaded over Modbus in batches: for each batch the record index is written to a register, 32
 * registers are read back, and the buffer is parsed as 8 items of 8 bytes. Single Modbus
 * transactions and Modbus actions run as synchronous jobs, and their results can be added to the
 * change-log list taken from the helper. Other handlers export historical samples to CSV and set
 * up the diagnostic status flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Interfaces;
using Fdt.Communication.Modbus;
using Fdt.Communication.Modbus.Serial;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Datatypes;
using Fdt.DtmConfig.Configuration;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure;
using FDT.Datatypes.Modbus;
using SydaRio.DtmManager.Communication.Modbus.Utils;
using FDT.Datatypes.Modbus.Serial;
using Brasatra.ModbusDevice.Dtm.Shared;
using Fdt.ApplicationFrame.CommunicationComponent;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Flags;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using System.IO;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using System.Windows.Forms;
using Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive;
using Brasatra.ModbusDevice.Dtm.Shared.EventArchive;
using FDT.Datatypes.Modbus.TCP;
using Brasatra.MpcSpecific.Dtm;
using Brasatra.MpcSpecific.Dtm.Model;


namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    public class OnlineUiMessageHandler : OnlineUiMessageHandlerBase
    {
        #region Fields
        /// <summary>
        /// This is the same model given to the base. Several branches cast it to DeviceModel, so
        /// those requests need that concrete type, or the cast yields null and the member access
        /// throws.
        /// </summary>
        private DeviceModelBase _deviceModel;
        /// <summary>
        /// Set each time HandleInitDiagnosticDeviceRequest runs. It is null until then, or when the
        /// model has no revision.
        /// </summary>
        DeviceRevision _deviceRevision;
        // Preferences, chart samples, the user change log and the apply are shared with the HART DTM.
        private readonly OnlineUiSharedHandling _shared;
        /// <summary>
        /// This reference is taken from _shared in the constructor. The historical chart request
        /// and the CSV export read it.
        /// </summary>
        private readonly List<SharedLib.Dtm.MeasureModel> _historicalChartData;
        /// <summary>
        /// Entries added by HandleExecuteFunctionRequest and HandleModbusFunctionRequest go into
        /// the list that _shared.ParamChangeLogs returned at construction.
        /// </summary>
        private List<ParamChangeLogModel> _paramChangeLogsArray;
        #endregion
        #region Constructor
        public OnlineUiMessageHandler(DeviceModelBase deviceModel)
            : base(deviceModel)
        {
            _deviceModel = deviceModel;
            // The helper is created before the two list fields are read from it, so this order
            // must stay.
            _shared = new OnlineUiSharedHandling(deviceModel);
            _historicalChartData = _shared.HistoricalChartData;
            _paramChangeLogsArray = _shared.ParamChangeLogs;
        }
        #endregion

        /// <summary>
        /// Receives a message from the frame.
        /// Derived classes should handle specific messages, e.g. starting an asynchronous operation.
        /// All unknown messages should be passed to the base implementation.
        /// </summary>
        /// <param name="request">Message to process.</param>
        /// <param name="progressCallback">The progress callback.</param>
        /// <returns>
        /// Response message.
        /// They are to be sent by the frame towards DTM UI or container.
        /// </returns>
        protected override DtmResponseMessage ProcessRequest(DtmRequestMessage request, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback)
        {
            // The type checks run top to bottom and the first match wins, so a request type
            // derived from a listed type is handled by whichever branch comes first.
            if (request is SavePreferencesRequest)
            {
                var savePreferencesRequest = (SavePreferencesRequest)request;
                return HandleSavePreferencesRequest(savePreferencesRequest);
            }

            else if (request is GetChartDataRequest)
            {
                // Live chart requests and empty chart requests both start from a new empty list.
                // Only the historical branch passes earlier samples.
                var chartData = new List<SharedLib.Dtm.MeasureModel>();
                return HandleGetChartDataRequest(chartData, request);
            }
            else if (request is SetEmptyChartDataRequest)
            {
                var chartData = new List<SharedLib.Dtm.MeasureModel>();
                return HandleGetChartDataRequest(chartData, request);
            }
            else if (request is GetHistoricalChartDataRequest)
            {
                // ToList hands the helper a new list, so adding or removing entries there does not
                // change _historicalChartData.
                return HandleGetChartDataRequest(_historicalChartData.ToList(), request);
            }
            else if (request is ExportChartDataRequest)
            {
                return HandleExportChartDataRequest(request as ExportChartDataRequest);
            }
            else if (request is InitDiagnosticDeviceRequest)
            {
                return HandleInitDiagnosticDeviceRequest((InitDiagnosticDeviceRequest)request);
            }
            else if (request is InitDeviceModelResourceRequest)
            {
                return new InitDeviceModelResourceResponse() { ParameterResourceProvider = _deviceModel.ResourceProvider };
            }
            else if (request is InitDeviceRevisionRequest)
            {
                return new InitDeviceRevisionResponse() { DeviceRevision = (_deviceModel as DeviceModel).DeviceRevision };
            }
            else if (request is GetUserLogsRequest)
            {
                var userLogsRequest = (GetUserLogsRequest)request;
                return HandleGetUserLogsRequest(userLogsRequest);
            }
            else if (request is ExecuteFunctionRequest)
            {
                var executeFunctionRequest = (ExecuteFunctionRequest)request;
                return HandleExecuteFunctionRequest(executeFunctionRequest);
            }
            else if (request is ModbusFunctionRequest)
            {
                var modbusRequest = (ModbusFunctionRequest)request;
                return HandleModbusFunctionRequest(modbusRequest);
            }
            else if (request is GetEventArchiveRequest)
            {
                GetEventArchiveRequest r = (GetEventArchiveRequest)request;
                return HandleGetEventArchiveRequest(r);
            }
            else if(request is GetMeasurementArchiveRequest)
            {
                GetMeasurementArchiveRequest r = (GetMeasurementArchiveRequest)request;
                return HandleGetMeasurementArchiveRequest(r);
            }
            else if (request is ApplyChangesRequest)
            {
                // Validation problems are only logged. The apply below runs whatever
                // LookForValidationError finds.
                LookForValidationError();

                ApplyChangesRequest applyChg = (ApplyChangesRequest)request;
                return HandleCatchApplyChangesRequest(applyChg, progressCallback);
            }
            else if (request is NotifyCloseDtmRequest)
            {
                (_deviceModel as DeviceModel).ShowWarningPopupWhenDataFormatIsNotOk = true;
                // Closing turns the model's data-format warning flag back on before sending an
                // empty acknowledgement.
                return new NotifyCloseDtmResponse();

            }
            // Requests not matched above, including unknown types, go to the base implementation.
            return base.ProcessRequest(request, progressCallback);
        }
        private DtmResponseMessage HandleGetMeasurementArchiveRequest(GetMeasurementArchiveRequest req)
        {
            GetMeasurementArchiveResponse response = new GetMeasurementArchiveResponse();
            // The parameter must exist as an IntOnlineParameter. Otherwise the as-cast gives null
            // and reading .Value throws.
            int numberOfRecords = (_deviceModel.OnlineDataset.ParameterAccess.GetParameter(PemSpecific.Dtm.ParameterIds.NumberOfMeasurementsArchiveRecordsId) as IntOnlineParameter).Value;
            // At most 8128 records are read. With 100 records, startIndex is 0 and countToRead is
            // 100. With 9000 records, startIndex is 9000 % 8128 = 872 and countToRead is 8128.
            int startIndex = numberOfRecords < 8128 ? 0 : numberOfRecords % 8128;
            int countToRead = numberOfRecords < 8128 ? numberOfRecords : 8128;
            response.MeasurementArchiveItems = DownloadMeasurementArchiveItems(startIndex, countToRead);
            return response;
        }
        /// <summary>
        /// Puts a write/read pair for every batch of 8 records into one synchronous job, then
        /// parses each read into at most 8 items. If the job throws, the error is logged, responses
        /// stays empty and an empty array is returned.
        /// </summary>
        private MeasurementArchiveItem[] DownloadMeasurementArchiveItems(int startIndex, int numberOfRecords)
        {
            // The same byte order table is used to encode the record index and to decode each read
            // buffer.
            Byte[] byteorder = { 0x33, 0x44, 0x11, 0x22 };
            var job = new TransactionJob(_deviceModel.CommunicationProvider, _deviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);
            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

            // Rounds numberOfRecords / 8 up. 100 records give 12 remainder 4, so 13 batches. 0
            // records give no requests and an empty result.
            int numberOfRequests = numberOfRecords % 8 > 0 ? numberOfRecords / 8 + 1 : numberOfRecords / 8;
            for (int i = 0; i < numberOfRequests; i++)
            {

                // Record indices start at 1: batch i selects record i*8+1, so 1, 9, 17 and so on.
                // The int is turned into 4 bytes, reordered and packed into registers for the
                // write.
                ushort[] startIdx = DataTypeConverter.ConvertByteArrayToUshortArray(BitConverter.GetBytes(i * 8 + 1).Reorder(byteorder));
                byte[] bytes = SydaRio.DtmManager.Communication.Modbus.Utils.DataTypeConverter.ConvertUshortArrayToByteArray(startIdx);
                // Register 8999 takes the index and the read starts at 9001, so each write is
                // added before its read. 32 registers are 64 bytes, which is 8 items of 8 bytes.
                var m = new ModbusWriteMultipleRegistersRequest(8999, startIdx);
                var r2 = new ModbusReadHoldingRegistersRequest(9001, 32);
                requests.Add(m);
                requests.Add(r2);
            }

            try
            {
                // Both callbacks do nothing. The result comes only from EndExecute.
                var ar = job.BeginExecute(requests, (ar2) => { return; }, (progressInfo, asyncState) => { return; }, null);

                responses = job.EndExecute(ar);
            }
            catch (Exception e)
            {
                base.DeviceModel.DtmComponent.Logger.LogError(this, e, "Failed to download Archive Items.");
            }

            int downloadedItems = 0;
            List<MeasurementArchiveItem> archiveItemList = new List<MeasurementArchiveItem>();
            // Only read responses are parsed; write acknowledgements are skipped. Response order
            // is relied on to give each buffer its record numbers.
            foreach (var resp in responses)
            {
                if (resp is ModbusReadHoldingRegistersResponse)
                {
                    var bytearr = ConvertUshortArrayToByteArray((resp as ModbusReadHoldingRegistersResponse).RegisterValues).Reorder(byteorder);

                    // Caps the last batch. With 100 records the 13th read starts at
                    // downloadedItems 96 and parses 100 - 96 = 4 items, so the rest of that buffer
                    // produces no items.
                    int numOfItems = numberOfRecords - downloadedItems > 8 ? 8 : numberOfRecords - downloadedItems;

                    var items = ParseMeasurementItemsFromBuffer(bytearr, numOfItems, downloadedItems);
                    // Always moves on by a whole batch, even when fewer items were parsed. It
                    // serves only as the record-number offset for the next buffer.
                    downloadedItems += 8;

                    // ToArray makes the lazy parser run now, over this batch's buffer.
                    archiveItemList.AddRange(items.ToArray());

                }
            }
            return archiveItemList.ToArray();
        }

        private DtmResponseMessage HandleGetEventArchiveRequest(GetEventArchiveRequest req)
        {
            GetEventArchiveResponse response = new GetEventArchiveResponse();

            // Same as the measurement count: the parameter must be an IntOnlineParameter, and the
            // same 8128-record window follows.
            int numberOfRecords = (_deviceModel.OnlineDataset.ParameterAccess.GetParameter(PemSpecific.Dtm.ParameterIds.NumberOfEventsArchiveRecordsId) as IntOnlineParameter).Value;

            int startIndex = numberOfRecords < 8128 ? 0 : numberOfRecords % 8128;
            int countToRead = numberOfRecords < 8128 ? numberOfRecords : 8128;

            response.EventArchiveItems = DownloadArchiveItems(startIndex, countToRead);

            return response;
        }
        /// <summary>
        /// Works like the measurement download, but uses index register 7999 and data registers
        /// from 8001. Each read is parsed as a full 8 slots, with no cap at numberOfRecords.
        /// </summary>
        private EventArchiveItem[] DownloadArchiveItems(int startIndex, int numberOfRecords)
        {
            Byte[] byteorder = { 0x33, 0x44, 0x11, 0x22 };

            var job = new TransactionJob(_deviceModel.CommunicationProvider, _deviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);
            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest>();

            int numberOfRequests = numberOfRecords % 8 > 0 ? numberOfRecords / 8 + 1 : numberOfRecords / 8;

            for (int i = 0; i < numberOfRequests; i++)
            {
                ushort[] startIdx = DataTypeConverter.ConvertByteArrayToUshortArray(BitConverter.GetBytes(i * 8 + 1).Reorder(byteorder));
                byte[] bytes = DataTypeConverter.ConvertUshortArrayToByteArray(startIdx);
                var m = new ModbusWriteMultipleRegistersRequest(7999, startIdx);
                var r2 = new ModbusReadHoldingRegistersRequest(8001, 32);
                requests.Add(m);
                requests.Add(r2);
            }

            try
            {
                var ar = job.BeginExecute(requests, (ar2) => { return; }, (progressInfo, asyncState) => { return; }, null);

                responses = job.EndExecute(ar);
            }
            catch (Exception e)
            {
                base.DeviceModel.DtmComponent.Logger.LogError(this, e, "Failed to download Archive Items.");
            }

            int downloadedItems = 0;
            List<EventArchiveItem> archiveItemList = new List<EventArchiveItem>();
            foreach (var resp in responses)
            {
                if (resp is ModbusReadHoldingRegistersResponse)
                {
                    var bytearr = ConvertUshortArrayToByteArray((resp as ModbusReadHoldingRegistersResponse).RegisterValues).Reorder(byteorder);

                    // The count is fixed at 8 here. Empty slots are dropped inside
                    // ParseItemsFromBuffer rather than left out by a smaller count.
                    var items = ParseItemsFromBuffer(bytearr, 8, downloadedItems);
                    downloadedItems += 8;

                    archiveItemList.AddRange(items.ToArray());

                }
            }
            return archiveItemList.ToArray();
        }
        /// <summary>
        /// Splits each register into two bytes, low byte first: 0x1234 becomes 0x34, 0x12. n
        /// registers give 2n bytes, and null input throws ArgumentNullException.
        /// </summary>
        public static byte[] ConvertUshortArrayToByteArray(ushort[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            int length = values.Length;
            var bytes = new byte[2 * length];

            for (int i = 0; i < values.Length; i++)
            {
                bytes[2 * i] = (byte)(values[i] & 0x00FF);
                bytes[(2 * i) + 1] = (byte)((values[i] & 0xFF00) >> 8);
            }

            return bytes;
        }
        /// <summary>
        /// Walks the buffer lazily in 8-byte slots from offset 0, so it needs at least
        /// numberOfItems*8 bytes. A slot whose first byte is 0xFF is skipped, but i still advances,
        /// so numbers stay tied to slot position. With startIndex 8, the third slot is number 11
        /// even if the second was skipped.
        /// </summary>
        private IEnumerable<EventArchiveItem> ParseItemsFromBuffer(byte[] bytes, int numberOfItems,int startIndex)
        {
            var i = startIndex;
            var offset = 0;
            
            while (numberOfItems-- > 0)
            {
                if (bytes[offset] != 0xFF)
                {
                    yield return new EventArchiveItem(i + 1, bytes, offset);
                }
                i++;
                offset += 8;
            }
        }
        /// <summary>
        /// Unlike the event parser, every slot yields an item. A slot starting with 0xFF becomes an
        /// invalid placeholder carrying its number, so the output has exactly numberOfItems
        /// entries.
        /// </summary>
        private IEnumerable<MeasurementArchiveItem> ParseMeasurementItemsFromBuffer(byte[] bytes, int numberOfItems, int startIndex)
        {
            var i = startIndex;
            var offset = 0;

            while (numberOfItems-- > 0)
            {
                yield return bytes[offset] != 0xFF ? new MeasurementArchiveItem(i + 1, bytes, offset) : MeasurementArchiveItem.CreateInvalidItem(i + 1);
                i++;
                offset += 8;
            }
        }
        /// <summary>
        /// Runs the Modbus request supplied by the UI as a one-item synchronous job. It returns an
        /// empty ExecuteFunctionResponse on success, or an ErrorResponse with the exception message
        /// if EndExecute throws.
        /// </summary>
        private DtmResponseMessage HandleExecuteFunctionRequest(ExecuteFunctionRequest req)
        {
            var job = new TransactionJob(_deviceModel.CommunicationProvider, _deviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);
            // set the id to the transaction request
            req.ModbusTransactionRequest.Id = req.Id;
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest> { req.ModbusTransactionRequest };
            var ar = job.BeginExecute(requests, ar2 => {}, (progressInfo, asyncState) => {}, null);

            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
            // A failed transaction is logged and answered with an error response.
            try
            {
                 responses = job.EndExecute(ar);
            }
            catch (Exception ex2)
            {
                base.DeviceModel.DtmComponent.Logger.LogError(this, ex2, "Failed to execute function.");
                return new ErrorResponse(ex2.Message);
            }
            // Log entries are written only after a successful EndExecute and only when the UI
            // asked for them. Each Modbus response gives one entry.
            if (req.DisplayLog)
            {
                foreach (TransactionResponse transactionResponse in responses)
                {
                    if (transactionResponse is ModbusTransactionResponse)
                    {
                        ModbusTransactionResponse mTransactionResponse = transactionResponse as ModbusTransactionResponse;

                        // Uses the response id as the token, or the request id when that is empty.
                        // The error field is "OK" when no error information came back, and the
                        // error code otherwise.
                        _paramChangeLogsArray.Add(new ParamChangeLogModel()
                        {
                            Time = DateTime.Now,
                            ParamIdToken = mTransactionResponse.Id == string.Empty ? req.Id : mTransactionResponse.Id,
                            ErrorInfoToken =  transactionResponse.ErrorInformation == null ? "OK" : transactionResponse.ErrorInformation.ErrorCode

                        });
                    }
                }
            }
            
            return new ExecuteFunctionResponse();
        }
        /// <summary>
        /// The UI sends an action, not a frame. The Modbus request is built here for the device's
        /// address and overwrites any ModbusTransactionRequest already on req.
        /// </summary>
        private DtmResponseMessage HandleModbusFunctionRequest(ModbusFunctionRequest req)
        {
            var job = new TransactionJob(_deviceModel.CommunicationProvider, _deviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);

            // Takes the first device address of the first active protocol. Convert.ToByte needs a
            // numeric string from 0 to 255, or it throws before any transaction starts.
            string address = DeviceModel.NetworkData.GetAddressInfo(DeviceModel.NetworkData.ActiveProtocols[0].ProtocolId).DeviceAddresses[0].Address;
            req.ModbusTransactionRequest = (ModbusTransactionRequest)MpcSpecific.Dtm.Commands.Create.BuildModbusReqestByAction(Convert.ToByte(address), req.ModbusAction);
                       
            FdtList<TransactionRequest> requests = new FdtList<TransactionRequest> { req.ModbusTransactionRequest };
            var ar = job.BeginExecute(requests, ar2 => { }, (progressInfo, asyncState) => { }, null);

            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();
            try
            {
                responses = job.EndExecute(ar);
            }
            catch (Exception ex2)
            {
                base.DeviceModel.DtmComponent.Logger.LogError(this, ex2, "Failed to execute Modbus action.");
                return new ErrorResponse(ex2.Message);
            }
            if (req.DisplayLog)
            {
                foreach (TransactionResponse transactionResponse in responses)
                {
                    if (transactionResponse is ModbusTransactionResponse)
                    {
                       
                        // The entry is named after the action's enum member. Enum.GetName returns
                        // null for a value that has no defined member.
                        _paramChangeLogsArray.Add(new ParamChangeLogModel()
                        {
                            Time = DateTime.Now,
                            ParamIdToken = Enum.GetName(typeof(ModbusActions), req.ModbusAction),
                            ErrorInfoToken = transactionResponse.ErrorInformation == null ? "OK" : transactionResponse.ErrorInformation.ErrorCode

                        });
                    }
                }
            }

            return new ModbusFunctionResponse();
        }
        #region DtmRequestHandlers
        private SavePreferencesResponse HandleSavePreferencesRequest(SavePreferencesRequest request)
        {
            return _shared.HandleSavePreferencesRequest(request);
        }
        /// <summary>
        /// Writes _historicalChartData as semicolon-separated text: a header of Time and the Q
        /// parameter id, then one row per sample. Date and value use the current culture's default
        /// ToString format.
        /// </summary>
        private DtmResponseMessage HandleExportChartDataRequest(ExportChartDataRequest request)
        {
            string strings = "";
            string separator = ";";
            strings = "Time" + separator + PemSpecific.Dtm.ParameterIds.QId + Environment.NewLine;

            for (int i = 0; i < _historicalChartData.Count; i++)
            {
                string csv = "";
                csv = csv + _historicalChartData[i].DateTime.ToString() + separator;
                csv = csv + _historicalChartData[i].Value.ToString();
                strings = strings + csv + Environment.NewLine;
            }

            // File.WriteAllText creates or overwrites the file. I/O exceptions are not caught here
            // and reach the caller.
            File.WriteAllText(request.FileName, strings);
            return new Brasatra.SharedLib.Dtm.Shared.DtmUiMessage.ExportChartDataResponse();
        }
        /// <summary>
        /// Passes the helper the Q and PV parameter ids, each paired with 0, along with the
        /// starting list that the caller chose.
        /// </summary>
        private DtmResponseMessage HandleGetChartDataRequest(List<SharedLib.Dtm.MeasureModel> chartData, DtmRequestMessage request)
        {
            Tuple<int, string>[] myTuple =
            {
                new Tuple<int, string>(0, PemSpecific.Dtm.ParameterIds.QId),
                new Tuple<int, string>(0, MpcSpecific.Dtm.ParameterIds.PvId)
            };
            return _shared.HandleGetChartDataRequest(chartData, request, myTuple);
        }
        /// <summary>
        /// Returns Success false with an empty status when the model has no revision or reports
        /// revision v0.0. Otherwise it sets up the status flag parameters and reports the
        /// recognised device name and revision.
        /// </summary>
        private DtmResponseMessage HandleInitDiagnosticDeviceRequest(InitDiagnosticDeviceRequest initDiagnosticDeviceRequest)
        {
            string status = "";
            bool success = true;

            _deviceRevision = (_deviceModel as DeviceModel).DeviceRevision;
            if (_deviceRevision != null)
            {
                if (_deviceRevision.Revision.Equals("v0.0"))
                    success = false;
                else
                {
                    // The outer loop covers only register 0, so the eight parameters
                    // Fld_dev_stat0_0 to Fld_dev_stat0_7 are set. Each must exist as a
                    // BoolOnlineParameter, because statusFlag is used without a null check.
                    for (int statusRegisters = 0; statusRegisters < 1; statusRegisters++)
                    {
                        for (int bitPos = 0; bitPos < 8; bitPos++)
                        {
                            BoolOnlineParameter statusFlag = _deviceModel.OnlineDataset.ParameterAccess.GetParameter(string.Format("Fld_dev_stat{0}_{1}", statusRegisters, bitPos)) as BoolOnlineParameter;

                            // Registers 2 and 12 would use the high byte. For register 0, bitPos 3
                            // gives 1 << 3 = 8, which is looked up as a PemInfoFlags value.
                            int bitValue = statusRegisters == 2 || statusRegisters == 12 ? 1 << (8 + bitPos) : 1 << (bitPos);
                            string flagName = Enum.GetName(typeof(PemInfoFlags), bitValue);

                            status = string.Format("Recognized as {0} device {1}", _deviceRevision.DeviceName, _deviceRevision.Revision);

                            // A bit with a named flag is shown, with that name as both label and
                            // unit. A bit with no name is hidden.
                            if ( flagName != null)
                            {
                                statusFlag.Label = new ResourceToken(string.Empty, flagName);
                                statusFlag.Unit = new ResourceToken(flagName);
                                statusFlag.Visible = true;
                            }
                            else
                            {
                                statusFlag.Visible = false;

                            }
                        }

                    }

                }
            }
            else
            {
                success = false;
            }
            return new InitDiagnosticDeviceResponse() { Status = status, Success = success, DeviceRevision = _deviceRevision };
        }
        private DtmResponseMessage HandleGetUserLogsRequest(GetUserLogsRequest req)
        {
            return _shared.HandleGetUserLogsRequest(req);
        }
        /// <summary>
        /// Handles an apply/undo-changes request from the DTM UI.
        /// </summary>
        /// <returns>An apply-changes response, or an error response if the page is not registered.</returns>
        public DtmResponseMessage HandleCatchApplyChangesRequest(ApplyChangesRequest applyChangesRequest, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback)
        {
            // The last delegate calls base.ProcessRequest, not this override. The helper can
            // therefore fall back to the base apply logic without re-entering this dispatcher or
            // running LookForValidationError again.
            return _shared.HandleApplyChangesRequest(applyChangesRequest, this.OperationMode, this.GetWorkingCopy, this.GetAllWorkingCopies,
                () => base.ProcessRequest(applyChangesRequest, progressCallback));
        }
        /// <summary>
        /// Collects every parameter that has property 13 with a non-null ResourceToken and logs
        /// them all as one error. It never throws and never stops the apply.
        /// </summary>
        private void LookForValidationError()
        {
            List<string> validationErrors = new List<string>();
            foreach (var item in _deviceModel.OnlineDataset.ParameterAccess.AllParameters)
            {
                if (item.HasProperty((ushort)13))
                {
                    var token = item.GetProperty<ResourceToken>((ushort)13);
                    if (token != null)
                        validationErrors.Insert(0, "Validation: " + item.Id + " - " + token);
                }
            }
            if (validationErrors.Count > 0)
            {
                // The message starts with a line break and ends each entry with CRLF. If A is
                // found before B, the text is a line break, then B, then A, each followed by a
                // line break.
                var validationErrorString = "\r\n";
                foreach (var str in validationErrors)
                {
                    validationErrorString += str + "\r\n";
                }
                base.DeviceModel.DtmComponent.Logger.LogError(this, new Exception("ApplyChangesRequest"), String.Format("An exception occured in reading/writing parameters:{0}", validationErrorString));
            }
        }
        #endregion
    }
}
