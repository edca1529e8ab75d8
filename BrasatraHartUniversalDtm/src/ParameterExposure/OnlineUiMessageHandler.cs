/*
 * Answers each UI request by its type: closing the GUI is handled first and always gets an answer,
 * the handled types run inside one try that turns exceptions into an error response, and all other
 * requests go to the base class. Device access runs through Execute, which wraps
 * HartTransactions.Send and turns its result into a single code; Query reduces that to the data or
 * null. Three fields carry state between requests: failed-command alarms that GetLastAlarms
 * drains, the SIL test model that the test requests build up, and the saved dynamic variable
 * assignment that the restore request writes back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.HartUniversal.Dtm.Communication;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt;
using Fdt.Communication.Hart;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.HartUniversal.Dtm.ParameterExposure
{
    /// <summary>
    /// Answers the requests of the online UI function: HART commands of the wizards, parameter
    /// reads and writes, revisions, alarms, the SIL proof test data, and (shared with the Modbus
    /// DTM) preferences, chart samples, the user change log and apply.
    /// </summary>
    public class OnlineUiMessageHandler : OnlineUiMessageHandlerBase
    {
        #region Fields
        /// <summary>Pause between two runs of a command repeated for a time (ExecuteInMilisecondsLoop).</summary>
        private const int LoopPauseMilliseconds = 100;

        /// <summary>HART device variable classification of temperatures (command 54, data byte 21).</summary>
        private const byte TemperatureClassification = 64;

        /// <summary>Device variable codes probed for temperatures (command 54).</summary>
        private const byte DeviceVariablesProbed = 8;

        /// <summary>
        /// Passed with every chart request to the shared handling; the pairs tie series numbers 0
        /// and 1 to the primary variable and its loop current.
        /// </summary>
        private static readonly Tuple<int, string>[] ChartSeries =
        {
            new Tuple<int, string>(0, ParameterIds.PrimaryVariableId),
            new Tuple<int, string>(1, ParameterIds.PrimaryVariableLoopCurrentId)
        };

        /// <summary>
        /// Typed device model, used for DeviceName and for storing the revisions read from the
        /// device.
        /// </summary>
        private readonly DeviceModel _deviceModel;
        /// <summary>
        /// Handles the requests shared with the other DTM; its ParamChangeLogs and
        /// HistoricalChartData are also used directly here.
        /// </summary>
        private readonly OnlineUiSharedHandling _shared;
        /// <summary>
        /// Filled by HandleExecuteCommandRequest and emptied by HandleGetLastAlarmsRequest, so each
        /// alarm is reported once; both places lock the list.
        /// </summary>
        private readonly List<AlarmModel> _commandAlarms = new List<AlarmModel>();
        /// <summary>
        /// Null until a RegSilTestVm request arrives or GetSilTest creates a model on first use.
        /// </summary>
        private SilTestModel _silTestModel;
        /// <summary>
        /// The first four bytes of the command 50 answer, saved before a prep changes the
        /// assignment; null means there is nothing to restore.
        /// </summary>
        private byte[] _dynamicVariablesBackup;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance for the HART device model.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public OnlineUiMessageHandler(DeviceModelBase deviceModel)
            : base(deviceModel)
        {
            // The cast throws when the model is not this DTM's DeviceModel, so this handler only
            // works with that model.
            _deviceModel = (DeviceModel)deviceModel;
            _shared = new OnlineUiSharedHandling(deviceModel);
        }
        #endregion

        /// <summary>
        /// Handles the HART DTM's own requests and passes the rest (page registration, control
        /// data) to the base class. A failed device access is answered with an error response;
        /// closing the GUI is always answered.
        /// </summary>
        protected override DtmResponseMessage ProcessRequest(DtmRequestMessage request, ProgressCallback<FdtList<DtmResponseMessage>> progressCallback)
        {
            // Kept outside the try below because its handler catches its own errors and must
            // always return a ClosingGuiResponse.
            if (request is ClosingGuiRequest)
            {
                return HandleClosingGuiRequest();
            }

            // Any exception from a handler below is logged and answered with an ErrorResponse that
            // carries its message; the base class call at the end is outside this try.
            try
            {
                switch (request)
                {
                    // Cases are tested in order and the first matching type wins; a request that
                    // matches no case falls through to the base class.
                    case ExecuteCommandRequest r:
                        return HandleExecuteCommandRequest(r);
                    case ReadParametersRequest r:
                        return HandleReadParametersRequest(r);
                    case WriteParametersRequest r:
                        return HandleWriteParametersRequest(r);
                    case InitDeviceRevisionRequest _:
                        // ReadRevision also stores the revisions in the device model; the response
                        // carries null when the read fails.
                        return new InitDeviceRevisionResponse { HartRevision = ReadRevision() };
                    case InitDiagnosticDeviceRequest _:
                        return HandleInitDiagnosticDeviceRequest();
                    case GetLastAlarmsRequest _:
                        return HandleGetLastAlarmsRequest();
                    case RegSilTestVmRequest r:
                        return HandleRegSilTestVmRequest(r);
                    case UpdateSilTestStatusRequest r:
                        return HandleUpdateSilTestStatusRequest(r);
                    case GeneratePdfRequest r:
                        return HandleGeneratePdfRequest(r);
                    case PrepBackupTempSilTestRequest _:
                        return HandlePrepBackupTempSilTestRequest();
                    case RestoreBackupTempSilTestRequest _:
                        return HandleRestoreBackupTempSilTestRequest();
                    case SavePreferencesRequest r:
                        return _shared.HandleSavePreferencesRequest(r);
                    case GetChartDataRequest _:
                    case SetEmptyChartDataRequest _:
                        // Both live chart requests are answered from an empty sample list; only
                        // the historical request passes the collected samples, copied with ToList.
                        return _shared.HandleGetChartDataRequest(new List<MeasureModel>(), request, ChartSeries);
                    case GetHistoricalChartDataRequest _:
                        return _shared.HandleGetChartDataRequest(_shared.HistoricalChartData.ToList(), request, ChartSeries);
                    case GetUserLogsRequest r:
                        return _shared.HandleGetUserLogsRequest(r);
                    case ExportUserChangesRequest r:
                        return _shared.HandleExportUserChangesRequest(r);
                    case InitDeviceModelResourceRequest _:
                        return new InitDeviceModelResourceResponse() { ParameterResourceProvider = DeviceModel.ResourceProvider };
                    case ApplyChangesRequest r:
                        // The shared handling receives the base class processing as a delegate, so
                        // it decides when the framework's own apply runs.
                        return _shared.HandleApplyChangesRequest(r, OperationMode, GetWorkingCopy, GetAllWorkingCopies,
                            () => base.ProcessRequest(r, progressCallback));
                }
            }
            catch (Exception e)
            {
                DeviceModel.DtmComponent.Logger.LogError(this, e, "UI request " + request.GetType().Name + " failed.");
                return new ErrorResponse(e.Message);
            }

            // Reached for request types with no case above, such as page registration and control
            // data.
            return base.ProcessRequest(request, progressCallback);
        }

        #region Commands
        /// <summary>
        /// Sends the command; with ExecuteInMilisecondsLoop it is sent again while the device
        /// answers it with success, until that time is over. The answer carries the last code
        /// (0 success, the HART response code, -1 no answer, -2 other error) and the data without
        /// the two status bytes.
        /// </summary>
        private DtmResponseMessage HandleExecuteCommandRequest(ExecuteCommandRequest request)
        {
            // Started before the first send, so the first command's time counts too; with
            // ExecuteInMilisecondsLoop 0 the elapsed time is already at least 0 after one send and
            // the loop stops.
            Stopwatch loopTime = Stopwatch.StartNew();
            HartTransactionResponse answer;
            int code;
            while (true)
            {
                answer = Execute(request.CommandId, request.CommunicationData, out code);
                // With a 350 ms loop, successful sends repeat about every 100 ms plus command time
                // until 350 ms have passed; the first non-success code stops the loop at once.
                if (code != (int)ResponseCode.Success || loopTime.ElapsedMilliseconds >= request.ExecuteInMilisecondsLoop)
                {
                    break;
                }

                // Keeps the repeats from sending back to back.
                Thread.Sleep(LoopPauseMilliseconds);
            }

            // The loop test command changes the fixed current, so a later write of "0" leaves it.
            if (code == (int)ResponseCode.Success && request.CommandId == (byte)CommandNumbers.LoopTest && answer.Data.Length >= Conversion.SizeFloat)
            {
                // Reads a float from the start of the answer data and stores it as the fixed
                // current; the length check keeps GetFloat within the buffer.
                SetOnlineValue(ParameterIds.FixedCurrentId, Conversion.GetFloat(answer.Data, 0));
            }

            // One translated text serves the response info, the log entry and the alarm.
            string text = ((int)request.CommandId).GetTranlatatedTextForResponseCode(code, DeviceModel.ResourceProvider);
            // When Execute returns null (send error, code -2) or the answer has no data, the
            // buffer is an empty array rather than null.
            var response = new ExecuteCommandResponse
            {
                Cmd = request.CommandId,
                Code = code,
                ResposneBuffer = answer == null || answer.Data == null ? new byte[0] : answer.Data
            };
            // DeviceStatusId stays null when there is no answer or the answer has
            // ErrorInformation.
            response.ResponseInfo.Add(new CmdResponseInfo
            {
                MassageId = code,
                DeviceStatusId = answer == null || answer.ErrorInformation != null ? (int?)null : answer.DeviceStatus,
                CommandId = request.CommandId,
                AdditionalInfo = text
            });

            // The log token falls back to "Command" plus the id, e.g. "Command40"; the error token
            // is "OK" or the code as invariant text such as "-1".
            if (request.DisplayLog)
            {
                _shared.ParamChangeLogs.Add(new ParamChangeLogModel
                {
                    Time = DateTime.Now,
                    ParamIdToken = string.IsNullOrEmpty(request.ActionTokenName) ? "Command" + request.CommandId : request.ActionTokenName,
                    NewValue = request.NewValue,
                    ErrorInfoToken = code == (int)ResponseCode.Success ? "OK" : code.ToString(CultureInfo.InvariantCulture),
                    ErrorInfo = code == (int)ResponseCode.Success ? null : text
                });
            }

            // Alarms are kept only for failed commands whose request asks for them.
            if (request.DisplayAlarm && code != (int)ResponseCode.Success)
            {
                lock (_commandAlarms)
                {
                    _commandAlarms.Add(new AlarmModel { Time = DateTime.Now, AlarmToken = text });
                }
            }

            return response;
        }

        /// <summary>
        /// Sends one command: code is the HART response code, -1 when the device did not answer
        /// and -2 when the command could not be sent.
        /// </summary>
        private HartTransactionResponse Execute(byte command, byte[] data, out int code)
        {
            // Every exception from Send is caught here, so callers only ever see a code.
            try
            {
                HartTransactionResponse answer = HartTransactions.Send(DeviceModel, command, data);
                // An answer carrying ErrorInformation counts as NoAnswer whatever its response
                // code field holds.
                code = answer.ErrorInformation != null ? (int)ResponseCode.NoAnswer : answer.ResponseCode;
                return answer;
            }
            catch (Exception e)
            {
                DeviceModel.DtmComponent.Logger.LogError(this, e, "HART command " + command + " failed.");
                // The answer is null in this case, so callers must check the code before touching
                // it.
                code = (int)ResponseCode.CommunicationError;
                return null;
            }
        }

        /// <summary>Sends one command and returns its data, or null when it failed.</summary>
        private byte[] Query(byte command, params byte[] data)
        {
            int code;
            HartTransactionResponse answer = Execute(command, data, out code);
            // A successful answer with null data becomes an empty array, so null from Query means
            // failure only.
            return code == (int)ResponseCode.Success ? answer.Data ?? new byte[0] : null;
        }
        #endregion

        #region Parameters
        private DtmResponseMessage HandleReadParametersRequest(ReadParametersRequest request)
        {
            // Ids the online dataset doesn't know are dropped without a message; a null list gives
            // an empty response.
            List<string> ids = (request.ParameterIds ?? new List<string>()).Where(id => DeviceModel.OnlineDataset.ParameterAccess.GetParameter(id) != null).ToList();
            // Reads the remaining parameters; each is then answered from the online dataset.
            ReadFromDevice(ids);
            var response = new ReadParametersResponse { CommandId = request.CommandId };
            foreach (string id in ids)
            {
                response.ParameterUiInfos.Add(CreateUiInfo(DeviceModel.OnlineDataset.ParameterAccess.GetParameter(id)));
            }

            return response;
        }

        /// <summary>
        /// Writes the described values (invariant text) through the page's working copy, or a new
        /// one when the page is not registered (a null PageId works).
        /// </summary>
        private DtmResponseMessage HandleWriteParametersRequest(WriteParametersRequest request)
        {
            IWorkingCopy workingCopy = GetWorkingCopy(request.PageId) ?? DeviceModel.OnlineDataset.CreateWorkingCopy();
            var response = new WriteParametersResponse();
            var written = new List<string>();
            foreach (ParameterDescription description in request.ParameterChangeDesc ?? new List<ParameterDescription>())
            {
                var parameter = workingCopy.ParameterAccess.GetParameter(description.Identifier) as ParameterBase;
                if (parameter != null)
                {
                    // The value text is converted with the invariant culture, e.g. "4.5" to a
                    // float 4.5; a text that fails to convert throws, ProcessRequest answers with
                    // an ErrorResponse, and nothing is committed because Commit is not reached.
                    parameter.SetValue(Convert.ChangeType(description.Value, parameter.ValueType, CultureInfo.InvariantCulture));
                    // Only parameters found in the working copy are recorded; unknown identifiers
                    // are skipped.
                    written.Add(parameter.Id);
                }
            }

            // One commit after all values are set, so all the changes go through together.
            Commit(workingCopy);
            foreach (string id in written)
            {
                // Values are read back from the online dataset after the commit, not from the
                // working copy.
                response.ParameterUiInfos.Add(CreateUiInfo(DeviceModel.OnlineDataset.ParameterAccess.GetParameter(id)));
            }

            return response;
        }

        private void SetOnlineValue(string id, object value)
        {
            // Uses a fresh working copy; an id the dataset doesn't know changes nothing.
            IWorkingCopy workingCopy = DeviceModel.OnlineDataset.CreateWorkingCopy();
            var parameter = workingCopy.ParameterAccess.GetParameter(id) as ParameterBase;
            if (parameter != null)
            {
                parameter.SetValue(value);
                workingCopy.ApplyChanges();
            }
        }

        private static ParameterUiInfo CreateUiInfo(IParameter parameter)
        {
            // A property the parameter lacks comes back as null through the TryGetValue default.
            return new ParameterUiInfo
            {
                ParameterId = parameter.Id,
                SerializedValue = SerializedValue.From(parameter.TryGetValue<object>(ParameterBase.ValuePropertyId, null)),
                Label = parameter.TryGetValue<ResourceToken>(ParameterBase.LabelPropertyId, null),
                Unit = parameter.TryGetValue<ResourceToken>(ParameterBase.UnitPropertyId, null),
                ErrorInfo = parameter.TryGetValue<string>(ParameterBase.ErrorInfoPropertyId, null)
            };
        }
        #endregion

        #region Device state
        /// <summary>Reads the revisions of the device and keeps them in the device model.</summary>
        private HartRevision ReadRevision()
        {
            // A failed read returns null and leaves the previously stored revisions in place.
            HartRevision revision = HartTransactions.ReadRevision(DeviceModel);
            if (revision != null)
            {
                _deviceModel.DeviceRevision = revision;
            }

            return revision;
        }

        private DtmResponseMessage HandleInitDiagnosticDeviceRequest()
        {
            HartRevision revision = ReadRevision();
            // Success follows the revision read; Status stays empty when it fails.
            var response = new InitDiagnosticDeviceResponse { Success = revision != null, HartRevision = revision, Status = string.Empty };
            if (revision != null)
            {
                // The status line combines the model name of the active device type with the HART
                // revision and device label that were just read.
                response.Status = string.Format(CultureInfo.InvariantCulture, "Recognized as {0} device, HART {1}, {2}", _deviceModel.DeviceName, revision.Revision, revision.GetDeviceLabel());
                response.CpuSoftRevisionMajor = revision.DeviceCpuSoftRevision.Major;
                response.CpuSoftRevisionMinor = revision.DeviceCpuSoftRevision.Minor;
                response.CpuHardRevisionMajor = revision.DeviceCpuHardRevision.Major;
                response.CpuHardRevisionMinor = revision.DeviceCpuHardRevision.Minor;
            }

            return response;
        }

        /// <summary>
        /// Answers the alarms of failed commands since the last call, the set bits of the field
        /// device status and the set bits of the device-specific status bytes of command 48.
        /// </summary>
        private DtmResponseMessage HandleGetLastAlarmsRequest()
        {
            // Takes a copy and clears the list under the same lock, so an alarm added meanwhile
            // goes either into this answer or into the next one.
            var alarms = new List<AlarmModel>();
            lock (_commandAlarms)
            {
                alarms.AddRange(_commandAlarms);
                _commandAlarms.Clear();
            }

            int code;
            // Command 48 is sent without request data.
            HartTransactionResponse answer = Execute(HartTransactions.ReadAdditionalDeviceStatus, null, out code);
            DateTime now = DateTime.Now;
            // Without an answer the status bytes can't be read, so only the queued alarms plus one
            // translated entry for command 48 are returned.
            if (code == (int)ResponseCode.NoAnswer || code == (int)ResponseCode.CommunicationError)
            {
                alarms.Add(new AlarmModel { Time = now, AlarmToken = ((int)HartTransactions.ReadAdditionalDeviceStatus).GetTranlatatedTextForResponseCode(code, DeviceModel.ResourceProvider) });
                return new GetLastAlarmsResponse { Alarms = alarms };
            }

            // Also runs when the device answered with a non-success response code; each flag whose
            // bit is set in the status byte adds an alarm named after the flag, and status 0 adds
            // none.
            foreach (FieldDeviceStatus flag in Enum.GetValues(typeof(FieldDeviceStatus)))
            {
                if ((answer.DeviceStatus & (byte)flag) != 0)
                {
                    alarms.Add(new AlarmModel { Time = now, AlarmToken = flag.ToString() });
                }
            }

            // Bytes 0-5 of command 48 are device-specific status bits.
            for (int index = 0; code == (int)ResponseCode.Success && index < Math.Min(6, answer.Data.Length); index++)
            {
                // Runs only on success and over at most six bytes, fewer when the data is shorter;
                // bit 3 of byte 2 gives the token "DeviceSpecificStatus2_3".
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((answer.Data[index] & (1 << bit)) != 0)
                    {
                        alarms.Add(new AlarmModel { Time = now, AlarmToken = string.Format(CultureInfo.InvariantCulture, "DeviceSpecificStatus{0}_{1}", index, bit) });
                    }
                }
            }

            return new GetLastAlarmsResponse { Alarms = alarms };
        }

        /// <summary>Leaves the fixed-current mode the GUI left on, and always answers.</summary>
        private DtmResponseMessage HandleClosingGuiRequest()
        {
            // Errors here are only logged so that the GUI still gets its response.
            try
            {
                var fixedCurrent = DeviceModel.OnlineDataset.ParameterAccess.GetParameter(ParameterIds.FixedCurrentId) as FloatOnlineParameter;
                // Checks the value cached in the online dataset, not the device, and only writes
                // while the DTM is online.
                if (fixedCurrent != null && fixedCurrent.Value != 0 && DeviceModel.CommunicationProvider.IsDtmOnline())
                {
                    IWorkingCopy workingCopy = DeviceModel.OnlineDataset.CreateWorkingCopy();
                    ((FloatOnlineParameter)workingCopy.ParameterAccess.GetParameter(ParameterIds.FixedCurrentId)).Value = 0;
                    // Committing 0 writes the fixed current back to the device.
                    Commit(workingCopy);
                }
            }
            catch (Exception e)
            {
                DeviceModel.DtmComponent.Logger.LogError(this, e, "Failed to leave the fixed current mode.");
            }

            return new ClosingGuiResponse();
        }
        #endregion

        #region SIL proof test
        /// <summary>
        /// Keeps the GUI's test model and fills the device data: the model name, the range
        /// (command 15) and the serial number (final assembly number, command 16).
        /// </summary>
        private DtmResponseMessage HandleRegSilTestVmRequest(RegSilTestVmRequest request)
        {
            // A null model from the GUI is replaced by a new one; DeviceType is always set from
            // the active device type.
            _silTestModel = request.SilTestVM ?? new SilTestModel();
            _silTestModel.DeviceType = _deviceModel.DeviceName;

            // The range text puts the float at byte 7 first and then the one at byte 3, followed
            // by the unit text of byte 2; the 11-byte check covers the float starting at byte 7.
            byte[] information = Query(HartTransactions.ReadDeviceInformation);
            if (information != null && information.Length >= 11)
            {
                _silTestModel.DeviceRange = string.Format(CultureInfo.InvariantCulture, "{0} ... {1} {2}",
                    Conversion.GetFloat(information, 7), Conversion.GetFloat(information, 3), HartTransactions.UnitText(information[2]));
            }

            byte[] assembly = Query(HartTransactions.ReadFinalAssemblyNumber);
            // The serial number is the 24-bit number in the first three bytes.
            if (assembly != null && assembly.Length >= 3)
            {
                _silTestModel.DeviceSerialNumber = Conversion.Get24BitUInt(assembly, 0).ToString(CultureInfo.InvariantCulture);
            }

            return new RegSilTestVmResponse();
        }

        private DtmResponseMessage HandleUpdateSilTestStatusRequest(UpdateSilTestStatusRequest request)
        {
            // GetSilTest creates the model or the test if either is missing; TestFailed is always
            // the inverse of the reported status.
            SingleSilTestModel test = GetSilTest(request.TestName);
            test.TestStatus = request.TestStatus;
            test.TestCompleted = true;
            test.TestFailed = !request.TestStatus;
            if (request.ResultTable != null)
            {
                // An earlier result table is replaced only when the request carries a new one.
                test.ResultTables = new List<SingleSilTestResultModel> { request.ResultTable };
            }

            return new UpdateSilTestStatusResponse { SingleSilTestModelFromBl = test };
        }

        /// <summary>
        /// Completes the report entry: positive when every other test is completed and passed;
        /// its table lists the device and each test's result.
        /// </summary>
        private DtmResponseMessage HandleGeneratePdfRequest(GeneratePdfRequest request)
        {
            SingleSilTestModel report = GetSilTest(request.Id);
            // The report entry is excluded by reference; with no other tests, All on the empty
            // list is true and the report is positive.
            List<SingleSilTestModel> tests = _silTestModel.Tests.Where(t => t != report).ToList();
            report.TestCompleted = true;
            report.TestStatus = tests.All(t => t.TestCompleted && t.TestStatus);
            report.TestFailed = !report.TestStatus;

            var table = new SingleSilTestResultModel { TestName = request.Id, ResultStatus = report.TestStatus ? "Positive" : "Negative" };
            table.CommentTable.CommentHeader = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}",
                _silTestModel.DeviceType, _silTestModel.DeviceRange, _silTestModel.DeviceSerialNumber);
            foreach (SingleSilTestModel test in tests)
            {
                // A test that never completed is listed as "NotStarted", otherwise by its status.
                table.CommentTable.Rows.Add(new ResultRow { ColumnLeft = test.TestName, ColumnRight = !test.TestCompleted ? "NotStarted" : test.TestStatus ? "Positive" : "Negative" });
            }

            report.ResultTables = new List<SingleSilTestResultModel> { table };
            return new GeneratePdfResponse { SingleSilTestModelFromBl = report, SilTestData = _silTestModel };
        }

        /// <summary>Gets the named test of the registered model; adds it when missing.</summary>
        private SingleSilTestModel GetSilTest(string testName)
        {
            if (_silTestModel == null)
            {
                _silTestModel = new SilTestModel { DeviceType = _deviceModel.DeviceName };
            }

            if (_silTestModel.Tests == null)
            {
                _silTestModel.Tests = new List<SingleSilTestModel>();
            }

            // Matches the exact test name, so repeated requests for one name reuse the same entry.
            SingleSilTestModel test = _silTestModel.Tests.FirstOrDefault(t => t.TestName == testName);
            if (test == null)
            {
                test = new SingleSilTestModel { TestName = testName, ResultTables = new List<SingleSilTestResultModel>() };
                _silTestModel.Tests.Add(test);
            }

            return test;
        }

        /// <summary>
        /// Saves the dynamic variable assignment (command 50) and assigns the temperature device
        /// variables (classification 64 in command 54) to PV, SV, TV and QV (command 51).
        /// </summary>
        private DtmResponseMessage HandlePrepBackupTempSilTestRequest()
        {
            byte[] assignment = Query(HartTransactions.ReadDynamicVariableAssignments);
            // Fewer than four bytes can't hold PV, SV, TV and QV, so nothing is changed.
            if (assignment == null || assignment.Length < 4)
            {
                return new PrepBackupTempSilTestResponse { IsReady = false, Message = "The dynamic variable assignment cannot be read." };
            }

            var temperatures = new List<byte>();
            // Probes device variable codes 0 to 7 with command 54; an answer of 21 bytes or fewer
            // has no classification byte and is skipped.
            for (byte code = 0; code < DeviceVariablesProbed; code++)
            {
                byte[] information = Query(HartTransactions.ReadDeviceVariableInformation, code);
                if (information != null && information.Length > 21 && information[21] == TemperatureClassification)
                {
                    temperatures.Add(code);
                }
            }

            if (temperatures.Count == 0)
            {
                return new PrepBackupTempSilTestResponse { IsReady = false, Message = "The device has no temperature variables." };
            }

            // Fills the four slots in order and repeats the last temperature: temperatures [1, 4]
            // give [1, 4, 4, 4], [2] gives [2, 2, 2, 2], and more than four use the first four.
            byte[] newAssignment = Enumerable.Range(0, 4).Select(i => temperatures[Math.Min(i, temperatures.Count - 1)]).ToArray();
            // On a failed write no backup is kept, so a later restore does nothing.
            if (Query(HartTransactions.WriteDynamicVariableAssignments, newAssignment) == null)
            {
                return new PrepBackupTempSilTestResponse { IsReady = false, Message = "The dynamic variables cannot be assigned." };
            }

            // Saved only after the new assignment was written, so the backup always holds the
            // assignment that was in place before the prep.
            _dynamicVariablesBackup = assignment.Take(4).ToArray();
            return new PrepBackupTempSilTestResponse
            {
                IsReady = true,
                Message = "PV, SV, TV and QV show the device variables " + string.Join(", ", newAssignment) + "."
            };
        }

        private DtmResponseMessage HandleRestoreBackupTempSilTestRequest()
        {
            // A failed write keeps the backup for another try; the response is the same whatever
            // the outcome.
            if (_dynamicVariablesBackup != null && Query(HartTransactions.WriteDynamicVariableAssignments, _dynamicVariablesBackup) != null)
            {
                _dynamicVariablesBackup = null;
            }

            return new RestoreBackupTempSilTestResponse();
        }
        #endregion
    }
}
