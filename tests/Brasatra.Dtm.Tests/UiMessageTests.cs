/*
 * Drives a DTM's user interface connector end to end. Each test builds a host, connects it and
 * sometimes runs an upload and a download. It then sends request messages through SendMessage and
 * checks the typed response, the device's coils and settings, the user change log or files written
 * to the temp folder. Connected and Transferred fix the order of calls: connect first, then read
 * from the device, then write to it, so later requests see a device revision and online values.
 * UserLog reads the change log incrementally by passing how many records the caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brasatra.ModbusDevice.Dtm;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive;
using Brasatra.MpcSpecific.Dtm.Model;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using FdtFrame;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure;
using Xunit;
using Create = Brasatra.MpcSpecific.Dtm.Commands.Create;

namespace Brasatra.Dtm.Tests
{
    /// <summary>
    /// The DTM side of the Modbus GUI (shared/JOBS.md U1-U14): each request is built as the Brasatra.ModbusDevice.Dtm.Gui view model builds it and sent
    /// through the user interface connector of a DTM created for a PEM or MPC device type, with the Modbus device stand-in behind it.
    /// </summary>
    public class UiMessageTests
    {
        /// <summary>
        /// Function codes passed as the first argument of SendMessage; the theories that take both
        /// show those requests are answered with either code.
        /// </summary>
        private const int Offline = 5;
        private const int Online = 6;
        /// <summary>
        /// Created once per test run and reused for every request message in this class.
        /// </summary>
        private static readonly Guid InvokeId = Guid.NewGuid();

        private static FrameHost Connected(string deviceType = "PEM-1000", string deviceFile = null)
        {
            // The second argument is the serial address: the failing-function test passes "5" and
            // gets "No device answers at serial address 5.", so "1" is where the device answers.
            FrameHost host = FrameJobTests.Host(deviceType, "1", deviceFile);
            // Begin and End are called back to back with no callback or state, so the connection
            // is finished before the host is returned and any request is sent.
            host.DeviceModel.CommunicationProvider.EndConnect(host.DeviceModel.CommunicationProvider.BeginConnect(null, null));
            return host;
        }

        /// <summary>Uploads and downloads, as the frame does; the download sets the device revision from the offline values.</summary>
        private static FrameHost Transferred(string deviceType = "PEM-1000", string deviceFile = null)
        {
            FrameHost host = Connected(deviceType, deviceFile);
            var operations = host.DeviceModel.OnlineOperations;
            // Each wait must succeed within 30 seconds, so a hung upload or download fails the
            // setup here rather than later in the test body; the upload has to come before the
            // download.
            Assert.True(FrameHost.Wait(operations.BeginReadDataFromDevice(null, null, null), TimeSpan.FromSeconds(30)));
            Assert.True(FrameHost.Wait(operations.BeginWriteDataToDevice(null, null, null), TimeSpan.FromSeconds(30)));
            return host;
        }

        /// <summary>
        /// Defaults to the online function code; the type check runs before the cast, so a
        /// mismatched response such as an ErrorResponse reports its actual type instead of throwing
        /// an invalid cast.
        /// </summary>
        private static T Send<T>(FrameHost host, DtmRequestMessage request, int function = Online) where T : DtmResponseMessage
        {
            DtmResponseMessage response = host.DeviceModel.UserInterfaceAdapter.SendMessage(function, request);
            Assert.IsType<T>(response);
            return (T)response;
        }

        /// <summary>Reads the archive record counts from the device, as the archive page does before a download.</summary>
        private static void ReadArchiveCounts(FrameHost host)
        {
            // Both counts are read from DataSource.Device on the Archive page; the archive tests
            // call this before asking for any items.
            Send<GetControlDataResponse>(host, new GetControlDataRequest(InvokeId)
            {
                PageId = "Archive",
                DataSource = DataSource.Device,
                ParameterIds = { PemSpecific.Dtm.ParameterIds.NumberOfEventsArchiveRecordsId, PemSpecific.Dtm.ParameterIds.NumberOfMeasurementsArchiveRecordsId }
            });
        }

        private static List<ParamChangeLogModel> UserLog(FrameHost host, int known = 0)
        {
            // known is how many records the caller already has, and only newer ones come back:
            // after two logged functions, known 1 returns just the second and known 2 returns
            // none. A null NewRecords becomes an empty list so callers can use Single or Empty
            // directly.
            return Send<GetUserLogsResponse>(host, new GetUserLogsRequest(InvokeId) { CurrentNumberOfRecords = known }).NewRecords ?? new List<ParamChangeLogModel>();
        }

        [Theory]
        [InlineData(Offline)]
        [InlineData(Online)]
        public void SavePreferencesWritesThePreferencesFile(int function)
        {
            // A fresh folder per run keeps the check from reading a file left by an earlier run;
            // Preferences is static, so these values stay set for later tests in the same process.
            string folder = Path.Combine(Path.GetTempPath(), "ui-preferences-" + Guid.NewGuid().ToString("N"));
            Preferences.DtmsTempPath = folder;
            Preferences.ValuePrecision = 4;

            // The request carries no data, so the save takes its values from Preferences and 4
            // must appear in the written XML under both function codes.
            Send<SavePreferencesResponse>(Connected(), new SavePreferencesRequest(InvokeId), function);

            Assert.Contains("<ValuePrecision>4</ValuePrecision>", File.ReadAllText(Path.Combine(folder, "UserPreferences.xml")));
        }

        [Fact]
        public void ChartSamplesGapsAndHistoryFollowTheOnlineValue()
        {
            FrameHost host = Transferred();

            // The order matters: one sample, then a gap, then the history of what came before.
            MeasureModel sample = Send<GetChartDataResponse>(host, new GetChartDataRequest(InvokeId)).ChartData.Single();
            MeasureModel gap = Send<GetChartDataResponse>(host, new SetEmptyChartDataRequest(InvokeId)).ChartData.Single();
            List<MeasureModel> history = Send<GetChartDataResponse>(host, new GetHistoricalChartDataRequest(InvokeId)).ChartData;

            Assert.Equal(12.5, sample.Value);
            Assert.True(double.IsNaN(gap.Value));
            // Three values follow only one sample request and one gap request, and the history
            // ends with a further 12.5 reading; comparing NaN works because double.Equals treats
            // NaN as equal to itself, unlike the == operator.
            Assert.Equal(new[] { 12.5, double.NaN, 12.5 }, history.Select(m => m.Value));
        }

        [Fact]
        public void ExportChartDataWritesTheHistoryAsCsv()
        {
            FrameHost host = Transferred();
            // One sample is taken first so the export has exactly one data row, which gives the
            // two lines checked below.
            Send<GetChartDataResponse>(host, new GetChartDataRequest(InvokeId));
            string file = Path.Combine(Path.GetTempPath(), "chart-" + Guid.NewGuid().ToString("N") + ".csv");

            Send<ExportChartDataResponse>(host, new ExportChartDataRequest(InvokeId) { FileName = file });

            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Time;Q", lines[0]);
            // The value is formatted with the current culture, so under a culture with a comma
            // decimal separator the second field reads 12,5.
            Assert.Equal(12.5.ToString(CultureInfo.CurrentCulture), lines[1].Split(';')[1]);
            Assert.Equal(2, lines.Length);
        }

        [Fact]
        public void InitDiagnosticsNamesTheStatusFlagsOfARecognizedDevice()
        {
            FrameHost host = Connected();
            // Before any transfer the device revision is not yet set, so diagnostics report
            // failure; a new, transferred host is then built for the real check.
            var before = Send<InitDiagnosticDeviceResponse>(host, new InitDiagnosticDeviceRequest(InvokeId));
            Assert.False(before.Success);

            host = Transferred();
            var response = Send<InitDiagnosticDeviceResponse>(host, new InitDiagnosticDeviceRequest(InvokeId));

            Assert.True(response.Success);
            Assert.Equal("Recognized as  device " + response.DeviceRevision.Revision, response.Status);
            // Bit 7 of status word 0 has a named flag and is made visible, while bit 0 stays
            // hidden.
            var bit7 = (BoolOnlineParameter)host.DeviceModel.OnlineDataset.ParameterAccess.GetParameter("Fld_dev_stat0_7");
            var bit0 = (BoolOnlineParameter)host.DeviceModel.OnlineDataset.ParameterAccess.GetParameter("Fld_dev_stat0_0");
            Assert.Equal("MEASUREMENT_BOARD_ERROR", bit7.Label.Token);
            Assert.True(bit7.Visible);
            Assert.False(bit0.Visible);
        }

        [Theory]
        [InlineData(Offline)]
        [InlineData(Online)]
        public void DeviceRevisionIsTheOneTheTransferFound(int function)
        {
            FrameHost host = Transferred();

            var response = Send<Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage.InitDeviceRevisionResponse>(host,
                new Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage.InitDeviceRevisionRequest(InvokeId), function);

            // Assert.Same requires the response to hand out the device model's own revision
            // object, not an equal copy.
            Assert.Same(((DeviceModel)host.DeviceModel).DeviceRevision, response.DeviceRevision);
            Assert.StartsWith("v", response.DeviceRevision.Revision);
        }

        [Fact]
        public void ExecuteFunctionWritesThePemCoilAndLogsIt()
        {
            FrameHost host = Connected();

            // Only the first request sets DisplayLog, yet both appear in the user log below, with
            // OK as the error info of each successful write.
            Send<ExecuteFunctionResponse>(host, new ExecuteFunctionRequest(InvokeId, "StartZeroCalibration") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1020, true), DisplayLog = true });
            Send<ExecuteFunctionResponse>(host, new ExecuteFunctionRequest(InvokeId, "ClearEventsArchive") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1013, true) });

            Assert.True(host.Device.GetCoil(1020));
            Assert.True(host.Device.GetCoil(1013));
            Assert.Equal(new[] { "StartZeroCalibration OK", "ClearEventsArchive OK" }, UserLog(host).Select(r => r.ParamIdToken + " " + r.ErrorInfoToken));
            Assert.Equal("ClearEventsArchive", UserLog(host, 1).Single().ParamIdToken);
            Assert.Empty(UserLog(host, 2));
        }

        [Fact]
        public void ExecuteFunctionThatTheDeviceRefusesLeavesTheCoil()
        {
            // The device file gains a writeprotect 1 line, so the device refuses coil writes.
            FrameHost host = Connected("PEM-1000", BusMappingTests.DeviceFile("pem-1000.txt", text => text + "\nwriteprotect 1\n"));

            Send<ExecuteFunctionResponse>(host, new ExecuteFunctionRequest(InvokeId, "StartDosing") { ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(1037, true) });

            // The coil stays false, but the attempt is still logged once under the function name.
            Assert.False(host.Device.GetCoil(1037));
            Assert.Equal("StartDosing", UserLog(host).Single().ParamIdToken);
        }

        [Fact]
        public void ExecuteFunctionChangesTheMpcAddressAndBaudRate()
        {
            FrameHost host = Connected("APC-2000ALM");

            // Both requests target address 1, where the host's device answers; the settings read
            // back afterwards are baud rate 3, parity 1 and address 7.
            Send<ExecuteFunctionResponse>(host, new ExecuteFunctionRequest(InvokeId, "ChangeDeviceAddress") { ModbusTransactionRequest = Create.BuildModbusSetBaudParityRequest(1, 3, 1), DisplayLog = true });
            Send<ExecuteFunctionResponse>(host, new ExecuteFunctionRequest(InvokeId, "ChangeDeviceAddress") { ModbusTransactionRequest = Create.BuildModbusSetAddressRequest(1, 7), DisplayAlarm = true });

            Assert.Equal(3, host.Device.GetSetting("baudrate"));
            Assert.Equal(1, host.Device.GetSetting("parity"));
            Assert.Equal(7, host.Device.GetSetting("address"));
            // Both changes are logged, although only one request set DisplayLog and the other
            // DisplayAlarm.
            Assert.Equal(new[] { "ChangeDeviceAddress", "ChangeDeviceAddress" }, UserLog(host).Select(r => r.ParamIdToken));
        }

        [Fact]
        public void ModbusFunctionRunsTheMpcActionAndLogsIt()
        {
            FrameHost host = Connected("APC-2000ALM");

            // SetWP sets the writeprotect setting to 1 and RemoveWP sets it back to 0, each logged
            // under its enum name.
            Send<ModbusFunctionResponse>(host, new ModbusFunctionRequest(InvokeId, ModbusActions.SetWP) { DisplayLog = true });
            Assert.Equal(1, host.Device.GetSetting("writeprotect"));
            Send<ModbusFunctionResponse>(host, new ModbusFunctionRequest(InvokeId, ModbusActions.RemoveWP) { DisplayLog = true });

            Assert.Equal(0, host.Device.GetSetting("writeprotect"));
            Assert.Equal(new[] { "SetWP", "RemoveWP" }, UserLog(host).Select(r => r.ParamIdToken));
        }

        [Fact]
        public void FunctionsThatCannotReachTheDeviceAnswerWithAnErrorAndLogIt()
        {
            // This host is never connected and uses serial address 5, where no device answers.
            FrameHost host = FrameJobTests.Host("APC-2000ALM", "5");

            Send<ErrorResponse>(host, new ExecuteFunctionRequest(InvokeId, "ChangeDeviceAddress") { ModbusTransactionRequest = Create.BuildModbusSetAddressRequest(5, 7), DisplayLog = true });
            Send<ErrorResponse>(host, new ModbusFunctionRequest(InvokeId, ModbusActions.SetWP) { DisplayLog = true });

            // Each failure writes one error entry to the host logger, two in all, while the user
            // change log stays empty despite DisplayLog.
            Assert.Equal(2, host.Logger.Entries.Count(entry => entry.StartsWith("error") && entry.EndsWith("No device answers at serial address 5.")));
            Assert.Empty(UserLog(host));
        }

        [Fact]
        public void EventArchiveIsReadPageByPage()
        {
            FrameHost host = Connected();
            ReadArchiveCounts(host);

            var items = Send<GetEventArchiveResponse>(host, new GetEventArchiveRequest(InvokeId)).EventArchiveItems;

            // Items from all pages arrive in one array, numbered consecutively from 1 to 10.
            Assert.Equal(Enumerable.Range(1, 10), items.Select(i => i.Lp));
            Assert.Equal(new DateTime(2024, 5, 17, 14, 30, 0), items[9].DateTime);
            Assert.Equal(12, (int)items[7].Type);
        }

        [Fact]
        public void MeasurementArchiveIsReadPageByPage()
        {
            FrameHost host = Connected();
            ReadArchiveCounts(host);

            var items = Send<GetMeasurementArchiveResponse>(host, new GetMeasurementArchiveRequest(InvokeId)).MeasurementArchiveItems;

            Assert.Equal(12, items.Length);
            // AverageFlow is a double, so it is compared to three decimal places; TimeStamp's
            // ToString gives month, day and time with no year, such as 05-17 13:45.
            Assert.Equal(13.1, items[7].AverageFlow, 3);
            Assert.Equal("05-17 13:45", items[11].TimeStamp.ToString());
        }

        [Fact]
        public void MeasurementArchiveWithAnEmptySlotConvertsAsTheArchivePageShowsIt()
        {
            // Replacing the prefix with # means the fifth measurement entry no longer reads as
            // one, which leaves slot 5 (index 4) empty.
            string file = BusMappingTests.DeviceFile("pem-1000.txt", text => text.Replace("measurement 5 ", "# "));
            FrameHost host = Connected("PEM-1000", file);
            ReadArchiveCounts(host);

            var items = Send<GetMeasurementArchiveResponse>(host, new GetMeasurementArchiveRequest(InvokeId)).MeasurementArchiveItems;
            // Converts each item the way the archive page does: the empty slot becomes default
            // DateTime, and a filled slot keeps its month, day and time with a year that does not
            // put it after now.
            MeasurementDataObject[] shown = items.Select(item => new MeasurementDataObject(item)).ToArray();

            Assert.Equal(default(DateTime), shown[4].TimeStamp);
            Assert.Equal(new DateTime(shown[10].TimeStamp.Year, 5, 17, 13, 30, 0), shown[10].TimeStamp);
            Assert.True(shown[10].TimeStamp <= DateTime.Now);
        }

        [Fact]
        public void ArchiveReadThatTheDeviceRefusesGivesNoItems()
        {
            // Drops every line that starts with event and adds an int32 register line, so the
            // event archive can no longer be read as before.
            string file = BusMappingTests.DeviceFile("pem-1000.txt", text => string.Join("\n", text.Split('\n').Where(line => !line.StartsWith("event"))) + "\nint32 5503 10\n");
            FrameHost host = Connected("PEM-1000", file);
            ReadArchiveCounts(host);

            var items = Send<GetEventArchiveResponse>(host, new GetEventArchiveRequest(InvokeId)).EventArchiveItems;

            // A refused read yields an empty list, not an error response.
            Assert.Empty(items);
        }

        [Fact]
        public void ApplyChangesWritesThePageAndLogsOldAndNewValues()
        {
            FrameHost host = Transferred();
            // The page is registered first, then the new value is staged on it;
            // SetControlDataRequest is answered with a GetControlDataResponse, and ApplyChanges
            // with Apply true writes the staged value to the device.
            Send<RegisterPageResponse>(host, new RegisterPageRequest(InvokeId) { PageId = "BasicSettings" });
            Send<GetControlDataResponse>(host, new SetControlDataRequest(InvokeId)
            {
                PageId = "BasicSettings",
                ParameterUiInfos = { new ParameterUiInfo { ParameterId = "FlowFor20mA", SerializedValue = SerializedValueOf(40f) } }
            });

            var response = Send<ApplyChangesResponse>(host, new ApplyChangesRequest(InvokeId) { PageId = "BasicSettings", Apply = true });

            Assert.True(response.Apply);
            Assert.Equal(40f, ((FloatOnlineParameter)host.DeviceModel.OnlineDataset.ParameterAccess.GetParameter("FlowFor20mA")).Value);
            ParamChangeLogModel record = UserLog(host).Single();
            Assert.Equal("FlowFor20mA", record.ParamIdToken);
            // Old and new values are logged as strings: 32 before the change and the staged 40
            // after it.
            Assert.Equal(new[] { "32", "40" }, new[] { record.OldValue, record.NewValue });
        }

        /// <summary>
        /// Serializes a value the way the GUI view model does, so the connector deserializes it as
        /// it would a page's value.
        /// </summary>
        private static SydaRio.DtmManager.Gui.ViewModel.SerializedValue SerializedValueOf(object value) => SydaRio.DtmManager.Gui.ViewModel.SerializedValue.From(value);

        [Fact]
        public void CloseNotificationArmsTheDataFormatWarning()
        {
            // The flag is cleared first so that the close notification setting it back to true can
            // be observed.
            FrameHost host = Connected();
            ((DeviceModel)host.DeviceModel).ShowWarningPopupWhenDataFormatIsNotOk = false;

            Send<NotifyCloseDtmResponse>(host, new NotifyCloseDtmRequest(InvokeId));

            Assert.True(((DeviceModel)host.DeviceModel).ShowWarningPopupWhenDataFormatIsNotOk);
        }

        [Fact]
        public void DeviceModelResourcesAreTheDeviceModelsProvider()
        {
            FrameHost host = Connected();

            var response = Send<InitDeviceModelResourceResponse>(host, new InitDeviceModelResourceRequest(InvokeId));

            // The response returns the device model's own provider object.
            Assert.Same(host.DeviceModel.ResourceProvider, response.ParameterResourceProvider);
        }

        [Theory]
        [InlineData(DataSource.Device, "12.5")]
        [InlineData(DataSource.Cache, "0")]
        public void ControlDataOfARegisteredPageComesFromTheChosenSource(DataSource source, string q)
        {
            FrameHost host = Connected();

            // No transfer has run, so the cache still holds 0 for Q while the device answers 12.5.
            var response = Send<GetControlDataResponse>(host, new GetControlDataRequest(InvokeId) { PageId = "Dashboard", DataSource = source, ParameterIds = { "Q" } });

            // Invariant culture keeps 12.5 from being formatted with a comma under other cultures.
            Assert.Equal(q, Convert.ToString(response.ParameterUiInfos.Single().SerializedValue.Deserialize(), CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ARequestTypeTheConnectorDoesNotKnowIsRefused()
        {
            FrameHost host = Connected();

            // A request type without a handler yields an ErrorResponse whose message contains "not
            // known" rather than an exception.
            var response = host.DeviceModel.UserInterfaceAdapter.SendMessage(Online, new ExportUserChangesRequest(InvokeId));

            Assert.Contains("not known", Assert.IsType<ErrorResponse>(response).Message);
        }
    }
}
