/*
 * Drives the HART DTM as a user interface would, one FrameHost per test. Host loads one of two
 * device description files, optionally edited with Line, and connects the device at address 0.
 * Each test then sends requests through Send and asserts on three things: the typed response, the
 * state of host.HartDevice, and the user change log that UserLog reads back. Several tests fix the
 * loop current with command 40 and must leave that mode again, either with LeaveFixedCurrent or by
 * closing the GUI. Otherwise FixedCurrent would not read 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using FdtFrame;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.ParameterExposure;
using Xunit;
using MpcIds = Brasatra.MpcSpecific.Dtm.ParameterIds;
using MptIds = Brasatra.MptSpecific.Dtm.ParameterIds;

namespace Brasatra.Dtm.Tests
{
    /// <summary>
    /// The HART DTM (shared/JOBS.md H1 and H3-H7): created for a HART device type by the frame stand-in with the HART device
    /// stand-in behind it; each UI request is built as the Brasatra.HartDevice.Dtm.Gui popup or page builds it and sent through the user
    /// interface connector of the online UI function.
    /// </summary>
    public class HartTests
    {
        /// <summary>
        /// Host picks the description file from the type name, and every name other than Apc reads
        /// the Li-24G SAFETY file.
        /// </summary>
        private const string Apc = "APC-2000ALW SAFETY";
        private const string Li = "Li-24G SAFETY";
        /// <summary>
        /// The UI function id that Send passes to SendMessage with every request.
        /// </summary>
        private const int Online = 6;
        /// <summary>
        /// One id shared by all requests in the run; no assertion reads it.
        /// </summary>
        private static readonly Guid InvokeId = Guid.NewGuid();

        /// <summary>
        /// change edits the description text before the host loads it. Only address "0" is
        /// connected here. Any other address, such as the "5" in FailedCommandAnswersItsCode, is
        /// left as FrameHost.Create leaves it.
        /// </summary>
        private static FrameHost Host(string deviceType = Apc, Func<string, string> change = null, string address = "0")
        {
            string name = deviceType == Apc ? "apc-2000alw-safety.txt" : "li-24g-safety.txt";
            string file = change == null ? BusMappingTests.DeviceFile(name) : BusMappingTests.DeviceFile(name, change);

            FrameHost host = FrameHost.Create(typeof(DeviceModel).Assembly, deviceType, file, address);
            host.Logger.Print = false;
            if (address == "0")
            {
                // EndConnect blocks on the BeginConnect result, so the provider is online before
                // the first request; DeviceTypeCheckReadsCommandZero asserts this.
                host.DeviceModel.CommunicationProvider.EndConnect(host.DeviceModel.CommunicationProvider.BeginConnect(null, null));
            }

            return host;
        }

        private static string Line(string text, string entry, string value)
        {
            // Replaces everything after the key on each line that starts with entry and a space.
            // For example, Line("identity 1 2\nx 3", "identity", "9") gives "identity 9\nx 3".
            // Text is split on '\n' only, so a replaced line also loses any trailing '\r'. A file
            // without the entry comes back unchanged.
            return string.Join("\n", text.Split('\n').Select(line => line.StartsWith(entry + " ") ? entry + " " + value : line));
        }

        private static T Send<T>(FrameHost host, DtmRequestMessage request) where T : DtmResponseMessage
        {
            // The type check runs before the cast, so an unexpected response fails the assertion
            // instead of throwing InvalidCastException.
            DtmResponseMessage response = host.DeviceModel.UserInterfaceAdapter.SendMessage(Online, request);
            Assert.IsType<T>(response);
            return (T)response;
        }

        private static ExecuteCommandResponse Run(FrameHost host, ExecuteCommandRequest request) => Send<ExecuteCommandResponse>(host, request);

        /// <summary>A command without data, as the popups send 1, 3, 43, 237 and 254.</summary>
        private static ExecuteCommandRequest Command(byte command) => new ExecuteCommandRequest(InvokeId) { CommandId = command, DisplayAlarm = false };

        /// <summary>As the popups' AddSetFloatRequest builds it: the entered value as a big-endian float.</summary>
        private static ExecuteCommandRequest SetFloat(byte command, string value)
        {
            var data = new byte[Conversion.SizeFloat];
            // The value is parsed with the invariant culture, so "12.5" reads the same under any
            // current culture. NewValue keeps the raw text, which is what the user log shows
            // ("Command40 12.5 OK").
            Conversion.SetFloat(Convert.ToSingle(value, CultureInfo.InvariantCulture), data, 0);
            return new ExecuteCommandRequest(InvokeId) { CommandId = command, DisplayAlarm = false, CommunicationData = data, NewValue = value };
        }

        /// <summary>As the ChangeProtectCode popup builds it from "00-00-00-00" texts.</summary>
        private static ExecuteCommandRequest ChangeProtectCode(string oldCode, string newCode)
        {
            // Yields eight bytes: the four of the old code, then the four of the new one. For
            // example, "12-34-56-78" and "AA-BB-CC-DD" give 12 34 56 78 AA BB CC DD. 0xF6 is
            // command 246, and the masked NewValue is what the log records.
            byte[] data = (oldCode + "-" + newCode).Split('-').Select(x => byte.Parse(x, NumberStyles.HexNumber)).ToArray();
            return new ExecuteCommandRequest(InvokeId) { ParameterIds = { "" }, CommandId = 0xF6, CommunicationData = data, NewValue = "**-**-**-**" };
        }

        /// <summary>The revert of the loop current popups: FixedCurrent "0".</summary>
        private static WriteParametersRequest LeaveFixedCurrent(string pageId)
        {
            var request = new WriteParametersRequest(InvokeId) { PageId = pageId };
            // FixedCurrent "0" ends the fixed current mode. The page id may be null, as in
            // MptTemperatureTestReadsAllFourVariablesAsTemperaturesAndRestores.
            request.ParameterChangeDesc.Add(new ParameterDescription(ParameterIds.FixedCurrentId, "0", null));
            return request;
        }

        private static List<ParamChangeLogModel> UserLog(FrameHost host, int known = 0)
        {
            // known is the count of records the caller already has, and only later records come
            // back. For example, UserLog(host, 1) returns just the second record. A null list
            // becomes empty so that Single and Empty can be used on it.
            return Send<GetUserLogsResponse>(host, new GetUserLogsRequest(InvokeId) { CurrentNumberOfRecords = known }).NewRecords ?? new List<ParamChangeLogModel>();
        }

        /// <summary>
        /// Returns the alarm tokens in response order. A second call can return fewer, as
        /// LastAlarmsNameTheStatusBitsAndFailedCommandsOnce shows.
        /// </summary>
        private static List<string> Alarms(FrameHost host) => Send<GetLastAlarmsResponse>(host, new GetLastAlarmsRequest(InvokeId)).Alarms.Select(a => a.AlarmToken).ToList();

        /// <summary>As the SIL pages register their tests.</summary>
        private static RegSilTestVmRequest RegisterSilTests(FrameHost host, params string[] testIds)
        {
            // Each id becomes a test with an empty result table list. The request itself is
            // returned because the DTM fills in its SilTestVM instance, and that instance is what
            // later responses hand back (Assert.Same in SilTestStatusUpdatesTheRegisteredTest).
            var request = new RegSilTestVmRequest(InvokeId)
            {
                SilTestVM = new SilTestModel
                {
                    Tests = testIds.Select(id => new SingleSilTestModel { TestName = id, ResultTables = new List<SingleSilTestResultModel>() }).ToList()
                }
            };
            Send<RegSilTestVmResponse>(host, request);
            return request;
        }

        private static UpdateSilTestStatusResponse UpdateSilTest(FrameHost host, string testName, bool status)
        {
            // ResultStatus follows status: "Positive" for true, "Negative" for false.
            var table = new SingleSilTestResultModel { TestName = testName, ResultStatus = status ? "Positive" : "Negative" };
            return Send<UpdateSilTestStatusResponse>(host, new UpdateSilTestStatusRequest(InvokeId) { TestName = testName, TestStatus = status, ResultTable = table });
        }

        /// <summary>
        /// Single throws unless exactly one info has the id; Deserialize yields the typed value,
        /// float or int.
        /// </summary>
        private static object Value(GetControlDataResponse response, string id) => response.ParameterUiInfos.Single(p => p.ParameterId == id).SerializedValue.Deserialize();

        /// <summary>
        /// Each identity row replaces the identity line of the description file. The last row
        /// differs from the second only in its fifth number, 6 instead of 7, and that alone turns
        /// WrongVendor into Ok.
        /// </summary>
        [Theory]
        [InlineData(Apc, null, DeviceTypeCheckResult.Ok)]
        [InlineData(Li, null, DeviceTypeCheckResult.Ok)]
        [InlineData(Apc, "0x00E0 0xE1EA 0x01A2B3 7 1 5 3", DeviceTypeCheckResult.WrongVendor)]
        [InlineData(Apc, "0x0011 0xE1C5 0x01A2B3 7 1 5 3", DeviceTypeCheckResult.WrongVendor)]
        [InlineData(Apc, "0x0011 0xE1C5 0x01A2B3 6 1 5 3", DeviceTypeCheckResult.Ok)]
        public void DeviceTypeCheckReadsCommandZero(string deviceType, string identity, DeviceTypeCheckResult expected)
        {
            FrameHost host = Host(deviceType, identity == null ? null : (Func<string, string>)(text => Line(text, "identity", identity)));
            var provider = host.DeviceModel.CommunicationProvider;
            Assert.True(provider.IsDtmOnline());

            IAsyncResult check = provider.BeginCheckDeviceType(null, null);

            // A bounded wait, so a check that never completes fails after 30 seconds instead of
            // hanging the run.
            Assert.True(FrameHost.Wait(check, TimeSpan.FromSeconds(30)));
            Assert.Equal(expected, provider.EndCheckDeviceType(check));
        }

        [Fact]
        public void LoopTestFixesTheCurrentAndTheRevertLeavesIt()
        {
            FrameHost host = Host();

            ExecuteCommandResponse response = Run(host, SetFloat((byte)CommandNumbers.LoopTest, "12.5"));
            // FixedCurrent is read before the revert and again after it, proving that command 40
            // set it and that the write cleared it.
            Assert.Equal(12.5f, host.HartDevice.FixedCurrent);
            Send<WriteParametersResponse>(host, LeaveFixedCurrent("AnalogOutputCalib"));

            // The answer carries command 40, code 0, and the set point echoed as a float at offset
            // 0.
            Assert.Equal(new object[] { 40, 0, 12.5f }, new object[] { response.Cmd, response.Code, response.ResposneBuffer.GetFloat(0) });
            Assert.Equal(0f, host.HartDevice.FixedCurrent);
            // Only the command is logged; the parameter write of the revert adds no record.
            Assert.Equal(new[] { "Command40 12.5 OK" }, UserLog(host).Select(r => r.ParamIdToken + " " + r.NewValue + " " + r.ErrorInfoToken));
        }

        [Theory]
        [InlineData("SetPvZero", CommandNumbers.SetPvZero, null, 0x50)]
        [InlineData("ResetDevice", CommandNumbers.Reset, CommandNumbers.LoopTest, 0x30)]
        [InlineData("ResetFlag", CommandNumbers.ResetFlagPassive, CommandNumbers.SetPvZero, 0x10)]
        public void OneCommandWizardsSendTheirCommandAndLogIt(string title, CommandNumbers command, CommandNumbers? before, int status)
        {
            FrameHost host = Host();
            // Reset and ResetFlag first run another command with value 12, so each wizard acts on
            // a device that has just been changed. The status byte each row expects is read from
            // the single response info entry.
            if (before != null)
            {
                Assert.Equal(0, Run(host, SetFloat((byte)before, "12")).Code);
            }

            // ActionTokenName becomes the log record's ParamIdToken. Last() is used because the
            // preceding command is logged too.
            var response = Run(host, new ExecuteCommandRequest(InvokeId) { ParameterIds = { "" }, CommandId = (byte)command, ActionTokenName = title });

            Assert.Equal(0, response.Code);
            Assert.Equal(status, response.ResponseInfo.Single().DeviceStatusId);
            Assert.Equal(0f, host.HartDevice.FixedCurrent);
            Assert.Equal(title + " OK", UserLog(host).Select(r => r.ParamIdToken + " " + r.ErrorInfoToken).Last());
            if (command == CommandNumbers.SetPvZero)
            {
                // SetPvZero also brings variable 0 of the device to 0.
                Assert.Equal(0f, host.HartDevice.GetVariable(0));
            }
        }

        /// <summary>
        /// In the first row the old code matches the device's current code, so the change succeeds.
        /// In the second row the wrong old code gives 16, and the device keeps "12-34-56-78". The
        /// log records the code number in place of OK.
        /// </summary>
        [Theory]
        [InlineData("12-34-56-78", 0, "AA-BB-CC-DD", "OK")]
        [InlineData("00-00-00-00", 16, "12-34-56-78", "16")]
        public void ChangeProtectCodeNeedsTheOldCode(string oldCode, int code, string held, string logged)
        {
            FrameHost host = Host(Li);

            var response = Run(host, ChangeProtectCode(oldCode, "AA-BB-CC-DD"));

            Assert.Equal(code, response.Code);
            Assert.Equal(code == 0 ? "Command 246: Success (0)" : "Command 246: Access restricted (16)", response.ResponseInfo.Single().AdditionalInfo);
            Assert.Equal("Command246 **-**-**-** " + logged, UserLog(host).Select(r => r.ParamIdToken + " " + r.NewValue + " " + r.ErrorInfoToken).Single());
            // Changing the held code to itself succeeds only when held is the device's current
            // code, so this proves which code the device kept.
            Assert.Equal(0, Run(host, ChangeProtectCode(held, held)).Code);
        }

        [Fact]
        public void DaTrimSetsBothTrimPointsInFixedCurrentMode()
        {
            FrameHost host = Host();
            var read = new List<object>();

            // Each step holds the fixed current, the value entered as measured, and the trim point
            // parameter. That parameter also selects command 45 for the lower point or 46 for the
            // upper point.
            foreach (var step in new[] { new[] { "4", "4.02", MpcIds.CurrentLowerTrimPointId }, new[] { "20", "19.97", MpcIds.CurrentUpperTrimPointId } })
            {
                Assert.Equal(0, Run(host, SetFloat(40, step[0])).Code);
                Assert.Equal(0, Run(host, SetFloat(step[2] == MpcIds.CurrentLowerTrimPointId ? (byte)45 : (byte)46, step[1])).Code);
                var response = Send<ReadParametersResponse>(host, new ReadParametersRequest(InvokeId) { ParameterIds = new List<string> { step[2] } });
                read.Add(response.ParameterUiInfos.Single().SerializedValue.Deserialize());
            }

            Send<WriteParametersResponse>(host, LeaveFixedCurrent("DA_TrimPopup"));

            // The trim points read back equal the entered values, 4.02 and 19.97, and not the
            // fixed currents of 4 and 20.
            Assert.Equal(new object[] { 4.02f, 19.97f }, read);
            Assert.Equal(0f, host.HartDevice.FixedCurrent);
        }

        [Theory]
        [InlineData(Apc, "20.66", 254)]
        [InlineData(Li, "20.82", 237)]
        public void AoLoopTestReadsBackTheFixedCurrent(string deviceType, string setPoint, byte readBack)
        {
            FrameHost host = Host(deviceType);

            Assert.Equal(0, Run(host, SetFloat(40, setPoint)).Code);
            var request = Command(readBack);
            // DisplayLog is false only for 254, which is why the log at the end holds Command237
            // for Li but only Command40 for Apc.
            request.DisplayLog = readBack != 254;
            byte[] data = Run(host, request).ResposneBuffer;
            Send<WriteParametersResponse>(host, LeaveFixedCurrent("AnalogOutputCalib"));

            // 254: MSP430 float at 20 after the popup swaps the bytes in each word; 237: big-endian float at 2.
            double mA = readBack == 254 ? Conversion.MSP430_2_IEE754(new[] { data[21], data[20], data[23], data[22] }, 0) : data.GetFloat(2);
            // Allows 0.032 mA between the set point and the read value; the failure message shows
            // the value that was read.
            Assert.True(Math.Abs(double.Parse(setPoint, CultureInfo.InvariantCulture) - mA) < 0.032, mA.ToString(CultureInfo.InvariantCulture));
            Assert.Equal(0f, host.HartDevice.FixedCurrent);
            Assert.Equal(readBack == 254 ? new[] { "Command40" } : new[] { "Command40", "Command237" }, UserLog(host).Select(r => r.ParamIdToken));
        }

        [Fact]
        public void MptTemperatureTestReadsAllFourVariablesAsTemperaturesAndRestores()
        {
            FrameHost host = Host(Li);

            // The preparation changes the dynamic variable assignment, which reads 0 1 2 3
            // straight after it.
            var prepared = Send<PrepBackupTempSilTestResponse>(host, new PrepBackupTempSilTestRequest(InvokeId));
            byte[] assigned = host.HartDevice.GetDynamicAssignment();
            Assert.Equal(0, Run(host, SetFloat(40, "4")).Code);
            byte[] data = Run(host, Command(3)).ResposneBuffer;
            Send<WriteParametersResponse>(host, LeaveFixedCurrent(null));
            Send<RestoreBackupTempSilTestResponse>(host, new RestoreBackupTempSilTestRequest(InvokeId));

            Assert.True(prepared.IsReady, prepared.Message);
            Assert.Equal(new byte[] { 0, 1, 2, 3 }, assigned);
            // The command 3 answer holds four floats at offsets 5, 10, 15 and 20, which are the
            // device's four variables.
            Assert.Equal(new[] { 21.5f, 21.7f, 22.9f, 24.3f }, new[] { 5, 10, 15, 20 }.Select(i => data.GetFloat(i)));
            Assert.Equal(0f, host.HartDevice.FixedCurrent);
            // After the restore the assignment reads 0 4 2 3 again, not the 0 1 2 3 set by the
            // preparation.
            Assert.Equal(new byte[] { 0, 4, 2, 3 }, host.HartDevice.GetDynamicAssignment());
        }

        [Theory]
        [InlineData(Apc, 201, "00-FF-00-FF-00-00", 1, -1)]
        [InlineData(Li, 189, "00-22-44-66-88-00-01", 1, -1)]
        [InlineData(Apc, 201, "00-FF-00-FF-00-00", 0, 0)]
        public void AlarmModulesTestPassesWhenTheDeviceStopsAnswering(string deviceType, byte command, string data, int safetyAlarm, int code)
        {
            // safetyalarm 1 makes the device stop answering during the 5000 ms loop, and the
            // command ends with -1 before the loop runs out. With 0 the device keeps answering,
            // and the command succeeds only after the full 5000 ms, which is what the duration
            // assertion checks.
            FrameHost host = Host(deviceType, text => Line(text, "safetyalarm", safetyAlarm.ToString(CultureInfo.InvariantCulture)));
            var request = new ExecuteCommandRequest(InvokeId)
            {
                CommandId = command,
                CommunicationData = data.Split('-').Select(x => byte.Parse(x, NumberStyles.HexNumber)).ToArray(),
                DisplayAlarm = false,
                ExecuteInMilisecondsLoop = 5000
            };
            DateTime start = DateTime.Now;

            var response = Run(host, request);

            Assert.Equal(code, response.Code);
            Assert.Equal(code == 0, DateTime.Now - start >= TimeSpan.FromMilliseconds(5000));
            Assert.Equal(code == 0 ? "Command 201: Success (0)" : "Command " + command + ": No answer from the device (-1)", response.ResponseInfo.Single().AdditionalInfo);
            Assert.Empty(response.ResposneBuffer);
            // Command 1 succeeds afterwards, so the device answers again once the test is over.
            Assert.Equal(0, Run(host, Command(1)).Code);
        }

        [Theory]
        [InlineData(Li, "0", 254, 64, "Command 254: Command not implemented (64)")]
        [InlineData(Apc, "5", 40, -2, "Command 40: Communication error (-2)")]
        public void FailedCommandAnswersItsCode(string deviceType, string address, byte command, int code, string text)
        {
            // Li does not implement 254 and answers 64. For Apc at unconnected address 5, command
            // 40 fails with the communication code -2.
            FrameHost host = Host(deviceType, address: address);

            var response = Run(host, SetFloat(command, "12"));

            Assert.Equal(new object[] { (int)command, code, text }, new object[] { response.Cmd, response.Code, response.ResponseInfo.Single().AdditionalInfo });
            Assert.Empty(response.ResposneBuffer);
            // The log's error info holds the failure code as text.
            Assert.Equal(code.ToString(CultureInfo.InvariantCulture), UserLog(host).Single().ErrorInfoToken);
        }

        [Fact]
        public void RegisteredSilTestsGetTheDeviceData()
        {
            FrameHost host = Host();

            SilTestModel model = RegisterSilTests(host, "ReadInfoVerifyConn", "AOLoopTest").SilTestVM;

            // Registration fills in the device type, range and serial number from the description
            // file.
            Assert.Equal(new[] { Apc, "0 ... 10 bar", "123456" }, new[] { model.DeviceType, model.DeviceRange, model.DeviceSerialNumber });
        }

        [Fact]
        public void SilTestStatusUpdatesTheRegisteredTest()
        {
            FrameHost host = Host();
            SilTestModel model = RegisterSilTests(host, "ReadInfoVerifyConn", "AOLoopTest").SilTestVM;

            SingleSilTestModel test = UpdateSilTest(host, "AOLoopTest", false).SingleSilTestModelFromBl;

            Assert.Same(model.Tests[1], test);
            // A negative update marks the test completed and failed, with status false, on the
            // same instance that was registered.
            Assert.Equal(new[] { true, true, false }, new[] { test.TestCompleted, test.TestFailed, test.TestStatus });
            Assert.Equal("Negative", test.ResultTables.Single().ResultStatus);
        }

        [Theory]
        [InlineData(4, "Positive", "Positive Positive Positive Positive")]
        [InlineData(2, "Negative", "Positive Positive NotStarted NotStarted")]
        public void SilReportListsEachTestAndTheDevice(int passed, string status, string rows)
        {
            FrameHost host = Host(Li);
            string[] ids = { "ReadInfoVerifyConnMpt", "MptAOLoopTest", "ProcessingTemperatureTest", "MptTemperatureTest", "GenerateSilReport" };
            SilTestModel model = RegisterSilTests(host, ids).SilTestVM;
            // Only the first passed ids are updated as positive. With 4, all four tests pass and
            // the report is Positive. With 2, the last two stay NotStarted and the report is
            // Negative.
            foreach (string id in ids.Take(passed))
            {
                UpdateSilTest(host, id, true);
            }

            var response = Send<GeneratePdfResponse>(host, new GeneratePdfRequest(InvokeId) { Id = "GenerateSilReport" });

            Assert.Same(model, response.SilTestData);
            SingleSilTestResultModel table = response.SingleSilTestModelFromBl.ResultTables.Single();
            Assert.Equal(status, table.ResultStatus);
            Assert.Equal(Li + ", -50 ... 150 °C, 654321", table.CommentTable.CommentHeader);
            // There are four rows, one per test before GenerateSilReport; the header joins device
            // type, range and serial number.
            Assert.Equal(rows, string.Join(" ", table.CommentTable.Rows.Select(r => r.ColumnRight)));
        }

        [Fact]
        public void LastAlarmsNameTheStatusBitsAndFailedCommandsOnce()
        {
            FrameHost host = Host();
            // The old code is wrong, so command 246 fails and its failure becomes an alarm.
            Run(host, ChangeProtectCode("11-11-11-11", "22-22-22-22"));

            List<string> alarms = Alarms(host);

            Assert.Equal(new[] { "Command 246: Access restricted (16)", "MoreStatusAvailable", "DeviceSpecificStatus1_2" }, alarms);
            // The second call lists only the status names: a failed command is reported once,
            // while status bits stay listed. The Li host, which ran no command, has no alarms.
            Assert.Equal(alarms.Skip(1), Alarms(host));
            Assert.Empty(Alarms(Host(Li)));
        }

        [Fact]
        public void UserLogIsListedFromAnIndexAndExportedAsCsv()
        {
            FrameHost host = Host();
            // SetPvZero succeeds and logs OK. Command 40 with 2 fails with code 4, and the log
            // keeps both the value and the failure text.
            Run(host, new ExecuteCommandRequest(InvokeId) { ParameterIds = { "" }, CommandId = (byte)CommandNumbers.SetPvZero, ActionTokenName = "SetPvZero" });
            Run(host, SetFloat(40, "2"));
            string file = Path.Combine(Path.GetTempPath(), "hart-log-" + Guid.NewGuid().ToString("N") + ".csv");

            Send<ExportUserChangesResponse>(host, new ExportUserChangesRequest(InvokeId) { FileName = file });

            Assert.Equal(new[] { "SetPvZero", "Command40" }, UserLog(host).Select(r => r.ParamIdToken));
            Assert.Equal("Command40", UserLog(host, 1).Single().ParamIdToken);
            string[] lines = File.ReadAllLines(file);
            // The time column differs per run, so each line after the header is compared from its
            // first ';' on.
            Assert.Equal(new[] { "Time;Parameter;New value;Old value;Error;Error info", "SetPvZero;;;OK;", "Command40;2;;4;Command 40: Passed parameter too small (4)" },
                lines.Select((l, i) => i == 0 ? l : l.Substring(l.IndexOf(';') + 1)));
        }

        [Theory]
        [InlineData(Apc, "7 5 3 2.2 3.0")]
        [InlineData(Li, "7 4 2 3.7 3.0")]
        public void DeviceRevisionHoldsTheHartAndCpuRevisions(string deviceType, string expected)
        {
            FrameHost host = Host(deviceType);

            // The response's HartRevision is the same instance the device model keeps as
            // DeviceRevision.
            HartRevision revision = Send<InitDeviceRevisionResponse>(host, new InitDeviceRevisionRequest(InvokeId)).HartRevision;
            Assert.Same(revision, ((DeviceModel)host.DeviceModel).DeviceRevision);
            var diagnostic = Send<InitDiagnosticDeviceResponse>(host, new InitDiagnosticDeviceRequest(InvokeId));

            Assert.Equal(expected, string.Join(" ", revision.Revision, revision.DeviceSoftRevision, revision.DeviceHardRevision, revision.DeviceCpuSoftRevision, revision.DeviceCpuHardRevision));
            Assert.True(diagnostic.Success);
            // The first three fields are single digits, "7 5 3 ", six characters in all, so
            // Substring(6) leaves the CPU part, for example "2.2 3.0". The diagnostic response
            // must give the same major and minor numbers.
            Assert.Equal(expected.Substring(6), diagnostic.CpuSoftRevisionMajor + "." + diagnostic.CpuSoftRevisionMinor + " " + diagnostic.CpuHardRevisionMajor + "." + diagnostic.CpuHardRevisionMinor);
        }

        [Fact]
        public void ChartSamplesArePvAndLoopCurrentAsLastReadFromTheDevice()
        {
            FrameHost host = Host();
            Send<RegisterPageResponse>(host, new RegisterPageRequest(InvokeId) { PageId = "Dashboard" });
            // Reading PV and loop current from the device records the values that the chart
            // samples then use.
            Send<GetControlDataResponse>(host, new GetControlDataRequest(InvokeId)
            {
                PageId = "Dashboard",
                DataSource = DataSource.Device,
                ParameterIds = { ParameterIds.PrimaryVariableId, ParameterIds.PrimaryVariableLoopCurrentId }
            });

            List<MeasureModel> samples = Send<GetChartDataResponse>(host, new GetChartDataRequest(InvokeId)).ChartData;
            List<MeasureModel> gaps = Send<GetChartDataResponse>(host, new SetEmptyChartDataRequest(InvokeId)).ChartData;

            // Sample ids 0 and 1 are PV and loop current, carrying the values last read: 4.25 and
            // 10.8.
            Assert.Equal(new[] { "0 4.25", "1 10.8" }, samples.Select(m => m.Id + " " + m.Value.ToString("0.###", CultureInfo.InvariantCulture)));
            // The empty chart request returns NaN for both ids, so the chart shows a gap.
            Assert.Equal(new[] { 0, 1 }, gaps.Where(m => double.IsNaN(m.Value)).Select(m => m.Id));
        }

        [Fact]
        public void ClosingTheGuiLeavesFixedCurrentMode()
        {
            FrameHost host = Host();
            Run(host, SetFloat(40, "12"));

            // Closing the GUI leaves fixed current mode, just as LeaveFixedCurrent does.
            Send<ClosingGuiResponse>(host, new ClosingGuiRequest(InvokeId));

            Assert.Equal(0f, host.HartDevice.FixedCurrent);
        }

        [Fact]
        public void MptTemperaturesPageReadsTheFourthVariableFromTheDevice()
        {
            FrameHost host = Host(Li);
            Send<RegisterPageResponse>(host, new RegisterPageRequest(InvokeId) { PageId = "MptTemperatures" });

            var response = Send<GetControlDataResponse>(host, new GetControlDataRequest(InvokeId) { PageId = "MptTemperatures", DataSource = DataSource.Device, ParameterIds = { ParameterIds.FourthVariableId } });

            ParameterUiInfo info = response.ParameterUiInfos.Single();
            // 24.3 is the same value that the temperature test finds for the fourth variable at
            // offset 20.
            Assert.Equal(24.3f, info.SerializedValue.Deserialize());
            Assert.Equal("°C", info.Unit.ConstantValue);
        }

        [Fact]
        public void MptSensorTrimPageReadsTheInputsAndWritesTheInputConfiguration()
        {
            FrameHost host = Host(Li);
            const string page = "MptSensorTrim";
            Send<RegisterPageResponse>(host, new RegisterPageRequest(InvokeId) { PageId = page });
            string[] ids = { MptIds.InputRangesId, MptIds.SensorConnectionsId, MptIds.CJCTypesId, ParameterIds.PrimaryVariableId, MptIds.SensorLowerTrimPointInput2Id, MptIds.SensorUpperTrimPointInput2Id };

            // The six values are read before the change, so they reflect the file's configuration.
            var read = Send<GetControlDataResponse>(host, new GetControlDataRequest(InvokeId) { PageId = page, DataSource = DataSource.Device, ParameterIds = ids.ToList() });
            Send<GetControlDataResponse>(host, new SetControlDataRequest(InvokeId)
            {
                PageId = page,
                ParameterUiInfos = { new ParameterUiInfo { ParameterId = MptIds.InputRangesId, SerializedValue = SydaRio.DtmManager.Gui.ViewModel.SerializedValue.From(5) } }
            });
            // Only the applied change is written and logged, giving a single record for
            // InputRanges.
            Send<ApplyChangesResponse>(host, new ApplyChangesRequest(InvokeId) { PageId = page, Apply = true });

            Assert.Equal(new object[] { 0, 3, 0, 21.5f, -20f, 80f }, ids.Select(id => Value(read, id)));
            Assert.Equal(MptIds.InputRangesId, UserLog(host).Single().ParamIdToken);
            // Command 142 returns the new input range 5, followed by the sensor connection 3 and
            // CJC type 0 that were read before, so the write kept those two.
            Assert.Equal(new byte[] { 5, 3, 0 }, Run(host, Command(142)).ResposneBuffer);
        }

        [Fact]
        public void SetSensorTrimWritesTheChosenInputsTrimPoint()
        {
            FrameHost host = Host(Li);
            // Byte 1 of the command 80 answer is the unit that the write request reuses.
            // DisplayLog false keeps this read out of the log.
            byte unit = Run(host, new ExecuteCommandRequest(InvokeId) { PopupTitleToken = "SetSensorTrim", CommandId = 80, CommunicationData = new byte[] { 1 }, DisplayLog = false, ActionTokenName = "SetSensorTrim" }).ResposneBuffer[1];
            // Layout: three bytes, with the unit from command 80 at index 2, then 75 as a
            // big-endian float at offset 3.
            var data = new byte[3 + Conversion.SizeFloat];
            data[0] = 1;
            data[1] = 2;
            data[2] = unit;
            Conversion.SetFloat(75f, data, 3);
            var write = new ExecuteCommandRequest(InvokeId) { PopupTitleToken = "SetSensorTrim", CommandId = 82, CommunicationData = data, DisplayLog = true, ActionTokenName = "SetSensorTrim", NewValue = "75" };
            write.ParameterIds.Add(MptIds.SensorUpperTrimPointInput2Id);
            var read = new ReadParametersRequest(InvokeId);
            read.ParameterIds.Add(MptIds.SensorUpperTrimPointInput2Id);

            Assert.Equal(0, Run(host, write).Code);
            var response = Send<ReadParametersResponse>(host, read);

            Assert.Equal(75f, response.ParameterUiInfos.Single().SerializedValue.Deserialize());
            ParamChangeLogModel record = UserLog(host).Single();
            // Only command 82 is logged, under its action name and the entered text.
            Assert.Equal(new[] { "SetSensorTrim", "75" }, new[] { record.ParamIdToken, record.NewValue });
        }

        [Theory]
        [InlineData(20.66f)]
        [InlineData(-50f)]
        [InlineData(0f)]
        public void ConversionKeepsFloatsInTheHartAndCpuFormats(float value)
        {
            var data = new byte[Conversion.SizeFloat];

            Conversion.SetFloat(value, data, 0);
            byte[] msp430 = Conversion.IEE754_2_MSP430(value);

            // SetFloat writes the BitConverter bytes reversed, which on a little-endian machine is
            // big-endian order.
            Assert.Equal(BitConverter.GetBytes(value).Reverse(), data);
            Assert.Equal(value, data.GetFloat(0));
            Assert.Equal(value, Conversion.MSP430_2_IEE754(msp430, 0));
            // The MSP430 form is all zero bytes only for the value 0 among these rows.
            Assert.Equal(value == 0, msp430.All(b => b == 0));
        }

        [Theory]
        [InlineData("2.2", true, false)]
        [InlineData("2.1", false, true)]
        [InlineData("2.1.4", false, true)]
        [InlineData("3.0", true, false)]
        [InlineData("1.9", false, false)]
        public void RevisionsCompareByMajorThenMinor(string cpu, bool atLeast22, bool is21)
        {
            Revision revision = Revision.Parse(cpu);

            // Compares the major number first, then the minor, so 3.0 is at least 2.2 while 1.9 is
            // not.
            Assert.Equal(atLeast22, revision.EquelOrHiger(Constants.Revision22));
            // "2.1.4" equals 2.1, so Equals ignores any part after the minor number.
            Assert.Equal(is21, revision.Equals(Constants.Revision21));
            // ToString gives back the parsed text, including a third part such as ".4".
            Assert.Equal(cpu, revision.ToString());
        }
    }
}
