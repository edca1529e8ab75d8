/*
 * Hosts the Modbus DTM's device model in a test frame for a given device type, device file and
 * address, and calls its frame operations the way a frame does: begin an asynchronous operation,
 * wait for it within a time bound, then end it. Helpers read and set offline parameters and read
 * raw device registers, coils and coefficients, so uploads, downloads and data access can be
 * checked on both sides. The tests cover how the device type chooses parameter sets and mapping,
 * connecting and disconnecting, transfers and cancelling, status, hardware scan, network data,
 * instance and device data, reports, ports and function info.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Brasatra.ModbusDevice.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using Fdt.Modbus;
using FdtFrame;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Interfaces.Base;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.ParameterExposure.Reporting;
using Xunit;

namespace Brasatra.Dtm.Tests
{
    /// <summary>
    /// The frame calls of the Modbus DTM (shared/JOBS.md M1-M13), made as the frame makes them on
    /// the device model created for a device type, which talks to the Modbus device stand-in.
    /// </summary>
    public class FrameJobTests
    {
        /// <summary>
        /// Bounds every wait on a frame operation, so an operation that hangs fails the test
        /// instead of blocking it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        internal static FrameHost Host(string deviceType = "PEM-1000", string address = "1", string deviceFile = null)
        {
            // Device types starting with PEM use the PEM device file and every other type uses the
            // APC one, unless a changed file is passed in.
            string file = deviceFile ?? BusMappingTests.DeviceFile(deviceType.StartsWith("PEM") ? "pem-1000.txt" : "apc-2000alm.txt");
            FrameHost host = FrameHost.Create(typeof(DeviceModel).Assembly, deviceType, file, address);
            host.Logger.Print = false;
            return host;
        }

        /// <summary>Waits for a frame operation and passes it to its End call.</summary>
        private static void Run(IAsyncResult operation, Action<IAsyncResult> end)
        {
            // End is called only after the operation has completed; exceptions from the operation
            // surface from End, and the failure and cancel tests rely on that.
            Assert.True(FrameHost.Wait(operation, Timeout), "the operation did not complete");
            end(operation);
        }

        /// <summary>
        /// Upload reads the device into the datasets and Download writes the offline dataset to the
        /// device; each runs to completion through Run.
        /// </summary>
        private static void Upload(FrameHost host) => Run(host.DeviceModel.OnlineOperations.BeginReadDataFromDevice(null, null, null), host.DeviceModel.OnlineOperations.EndReadDataFromDevice);

        private static void Download(FrameHost host) => Run(host.DeviceModel.OnlineOperations.BeginWriteDataToDevice(null, null, null), host.DeviceModel.OnlineOperations.EndWriteDataToDevice);

        private static IParameter Offline(FrameHost host, string id) => host.DeviceModel.OfflineDataset.ParameterAccess.GetParameter(id);

        private static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        private static string OfflineValue(FrameHost host, string id) => Text(((IValueProperties)Offline(host, id)).GetValue());

        private static void SetOffline(FrameHost host, string id, string value)
        {
            var parameter = (ParameterBase)Offline(host, id);
            // Converts the invariant-culture text to the parameter's own value type, so "7"
            // becomes whatever numeric type the parameter holds and "True" becomes a boolean.
            parameter.SetValue(Convert.ChangeType(value, parameter.ValueType, CultureInfo.InvariantCulture));
        }

        /// <summary>Reads a device location: "register A" (float, high word first), "coil A", "coefficient A" or "coefficient A byte".</summary>
        private static string DeviceValue(FrameHost host, string location)
        {
            // The second word is the address; for a coefficient, an optional third word picks one
            // byte of the coefficient as BitConverter lays it out.
            string[] words = location.Split(' ');
            int address = int.Parse(words[1], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "coil": return Text(host.Device.GetCoil(address));
                case "coefficient": return words.Length > 2
                    ? Text(BitConverter.GetBytes(host.Device.GetCoefficient(address))[int.Parse(words[2], CultureInfo.InvariantCulture)])
                    : Text(host.Device.GetCoefficient(address));
                default:
                    // Two registers form a float with the high word first, the same word order the
                    // bus mapping write test checks.
                    uint bits = (uint)host.Device.GetHoldingRegister(address) << 16 | host.Device.GetHoldingRegister(address + 1);
                    return Text(BitConverter.ToSingle(BitConverter.GetBytes(bits), 0));
            }
        }

        /// <summary>
        /// An online item may carry =min..max, which is checked against the float parameter's
        /// range; this is how PEM-1000 and PEM-0500 differ. An unknown type such as XYZ-1 gets no
        /// mapping and empty datasets.
        /// </summary>
        [Theory]
        [InlineData("PEM-1000", "PemMapping", "Q FlowFor20mA ThresholdEmptyPipe=0.1..1.5 BasisEmptyPipe=0.01..1.5", "FlowFor20mA PulseOutputEnabled", "Pv")]
        [InlineData("PEM-0500", "PemMapping", "Q FlowFor20mA ThresholdEmptyPipe=0.1..1 BasisEmptyPipe=0.1..1", "FlowFor20mA PulseOutputEnabled", "Pv")]
        [InlineData("APC-2000ALM", "MpcMapping", "Pv Damping Lcd1Variable DecimalPoint", "Damping Lcd1VariableOffline", "Q")]
        [InlineData("PC-28.Modbus", "MpcMapping", "Pv Damping", "Damping", "Lcd1Variable Lcd1VariableOffline Q")]
        [InlineData("XYZ-1", null, "", "", "Q Pv Damping")]
        public void DeviceTypeChoosesParameterSetsAndBusMapping(string deviceType, string mapping, string online, string offline, string absent)
        {
            DeviceModelBase model = Host(deviceType).DeviceModel;

            Assert.Equal(mapping, model.GetBusMappingModel(ModbusSerialInfo.ProtocolId)?.GetType().Name);
            // The same mapping instance must serve serial and TCP Modbus, and both lookups are
            // null together for an unknown type.
            Assert.Same(model.GetBusMappingModel(ModbusSerialInfo.ProtocolId), model.GetBusMappingModel(ModbusTCPInfo.ProtocolId));
            foreach (string item in online.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split('=');
                IParameter parameter = model.OnlineDataset.ParameterAccess.GetParameter(parts[0]);
                // The id doubles as the assert message, so a missing parameter names itself in the
                // failure.
                Assert.True(parameter != null, parts[0]);
                if (parts.Length > 1)
                {
                    var range = (FloatOnlineParameter)parameter;
                    Assert.Equal(parts[1], Text(range.MinimumValue) + ".." + Text(range.MaximumValue));
                }
            }
            Assert.All(offline.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), id => Assert.NotNull(model.OfflineDataset.ParameterAccess.GetParameter(id)));
            Assert.All(absent.Split(' '), id =>
            {
                Assert.Null(model.OnlineDataset.ParameterAccess.GetParameter(id));
                Assert.Null(model.OfflineDataset.ParameterAccess.GetParameter(id));
            });
            // Without a mapping, neither dataset gets any parameters.
            if (mapping == null)
            {
                Assert.Empty(model.OnlineDataset.ParameterAccess.AllParameters);
                Assert.Empty(model.OfflineDataset.ParameterAccess.AllParameters);
            }
        }

        [Theory]
        [InlineData("PEM-1000", "1")]
        [InlineData("APC-2000ALM", "1")]
        [InlineData("PEM-1000", "10.0.0.5")]
        public void ConnectAndDisconnectOpenAndCloseTheDeviceConnection(string deviceType, string address)
        {
            // Rows differ in device family and in the form of the address, either a serial number
            // or an IP address.
            FrameHost host = Host(deviceType, address);
            var provider = host.DeviceModel.CommunicationProvider;
            Assert.False(provider.IsDtmOnline());

            // EndConnect must return a non-empty reference, and exactly one channel connection
            // stays open until the disconnect.
            Guid reference = provider.EndConnect(provider.BeginConnect(null, null));

            Assert.True(provider.IsDtmOnline());
            Assert.NotEqual(Guid.Empty, reference);
            Assert.Equal(1, host.Channel.OpenConnections);
            Assert.IsType<DtmGoOnlineEventData>(host.Events.Events.Last());

            provider.EndDisconnect(provider.BeginDisconnect(null, null));

            Assert.False(provider.IsDtmOnline());
            Assert.Equal(0, host.Channel.OpenConnections);
        }

        [Fact]
        public void DeviceTypeCheckThatLosesTheDeviceFails()
        {
            FrameHost host = Host();
            var provider = host.DeviceModel.CommunicationProvider;
            // The channel is disconnected directly with the reference that EndConnect returned, so
            // the device-type check runs on a connection the channel has already closed.
            host.Channel.Disconnect(new ModbusDisconnectRequest(provider.EndConnect(provider.BeginConnect(null, null))));

            IAsyncResult check = provider.BeginCheckDeviceType(null, null);

            // A shorter wait is enough here: the check must finish, and EndCheckDeviceType must
            // then report the failure.
            Assert.True(FrameHost.Wait(check, TimeSpan.FromSeconds(5)), "the check gave no result");
            Assert.Throws<FdtOperationFailedException>(() => provider.EndCheckDeviceType(check));
        }

        [Theory]
        [InlineData(null, "Invalid device address.")]
        [InlineData("5", "No device answers at serial address 5.")]
        public void ConnectFailsWithoutTheDevicesAddress(string address, string message)
        {
            // The null row keeps address 1 for the host and then empties the active protocol's
            // address list, leaving the connect with no address at all; in the other row, address
            // 5 is valid but no device answers there, as the expected message states.
            FrameHost host = Host("APC-2000ALM", address ?? "1");
            if (address == null)
            {
                host.DeviceModel.NetworkData.GetAddressInfo(host.ActiveProtocol()).DeviceAddresses.Clear();
            }
            var provider = host.DeviceModel.CommunicationProvider;

            var exception = Assert.Throws<FdtOperationFailedException>(() => provider.EndConnect(provider.BeginConnect(null, null)));

            Assert.Equal(message, exception.Message);
            // A failed connect must leave the DTM offline.
            Assert.False(provider.IsDtmOnline());
        }

        [Theory]
        [InlineData("PEM-1000", "FlowFor20mA", "7", "32")]
        [InlineData("PEM-1000", "PulseOutputEnabled", "True", "False")]
        [InlineData("APC-2000ALM", "Damping", "7", "1.5")]
        [InlineData("APC-2000ALM", "DecimalPointOffline", "4", "2")]
        public void UploadCopiesTheDeviceValuesIntoTheSavedOfflineDataset(string deviceType, string id, string before, string deviceValue)
        {
            FrameHost host = Host(deviceType);
            SetOffline(host, id, before);
            // The offline value is changed first so the upload must overwrite it, and the save
            // count is taken to prove that a save happened.
            int saves = host.DeviceModel.OfflineDatasetSaveCount;

            Upload(host);

            Assert.Equal(deviceValue, OfflineValue(host, id));
            // The offline dataset must have been saved, and the last event must tell the frame
            // about the new offline data.
            Assert.True(host.DeviceModel.OfflineDatasetSaveCount > saves);
            Assert.IsType<OfflineDataUpdateMessage>(host.Events.Events.Last());
        }

        [Fact]
        public void UploadThatCannotReadAValueSavesNothing()
        {
            // Removing the FlowFor20mA entry (register 5305, 32.0) from a copy of the device file
            // leaves one value unreadable; the upload must then throw and leave the save count
            // unchanged.
            string file = BusMappingTests.DeviceFile("pem-1000.txt", text => text.Replace("float 5305 32.0", ""));
            FrameHost host = Host("PEM-1000", "1", file);
            int saves = host.DeviceModel.OfflineDatasetSaveCount;

            Assert.Throws<InvalidOperationException>(() => Upload(host));

            Assert.Equal(saves, host.DeviceModel.OfflineDatasetSaveCount);
        }

        [Theory]
        [InlineData("PEM-1000", "FlowFor20mA", "50", "register 5305")]
        [InlineData("PEM-1000", "PulseOutputEnabled", "True", "coil 1004")]
        [InlineData("APC-2000ALM", "Damping", "2.5", "coefficient 0")]
        [InlineData("APC-2000ALM", "DecimalPointOffline", "3", "coefficient 131 0")]
        public void DownloadWritesTheOfflineValuesToTheDevice(string deviceType, string id, string value, string location)
        {
            FrameHost host = Host(deviceType);
            // Uploading first fills the offline dataset from the device, so every other parameter
            // holds a device value when the download runs.
            Upload(host);
            string before = OfflineValue(host, id);
            SetOffline(host, id, value);

            Download(host);

            Assert.Equal(value, DeviceValue(host, location));
            // Restoring the old offline value and uploading again proves that the new value came
            // back from the device and not from the offline dataset.
            SetOffline(host, id, before);
            Upload(host);
            Assert.Equal(value, OfflineValue(host, id));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CancelStopsTheTransferWithoutCommittingIt(bool download)
        {
            FrameHost host = Host();
            OnlineOperationBase operations = host.DeviceModel.OnlineOperations;
            // 50 differs from the device's 32 at register 5305, so a committed upload or download
            // would show in one of the asserts below.
            SetOffline(host, "FlowFor20mA", "50");
            var running = new ManualResetEventSlim();
            var resume = new ManualResetEventSlim();
            // The progress callback signals that the transfer is running and then blocks it until
            // resume is set, holding the operation mid-transfer while cancel is called.
            ProgressCallback progress = (info, state) => { running.Set(); resume.Wait(Timeout); };
            IAsyncResult operation = download ? operations.BeginWriteDataToDevice(null, progress, null) : operations.BeginReadDataFromDevice(null, progress, null);
            Assert.True(running.Wait(Timeout));
            Thread.Sleep(200);

            if (download)
            {
                operations.CancelWriteDataToDevice(operation);
            }
            else
            {
                operations.CancelReadDataFromDevice(operation);
            }
            resume.Set();

            // Ending the cancelled operation must throw OperationCanceledException rather than
            // return normally.
            Assert.Throws<OperationCanceledException>(() => Run(operation, download ? (Action<IAsyncResult>)operations.EndWriteDataToDevice : operations.EndReadDataFromDevice));
            Assert.Equal("50", OfflineValue(host, "FlowFor20mA"));
            Assert.Equal("32", DeviceValue(host, "register 5305"));
            if (!download)
            {
                // A cancelled upload also leaves the online value of FlowFor20mA at 0 instead of
                // the device's 32.
                Assert.Equal(0f, ((IValueProperties)host.DeviceModel.OnlineDataset.ParameterAccess.GetParameter("FlowFor20mA")).GetValue());
            }
        }

        [Fact]
        public void DeviceStatusAndSupportedTransfers()
        {
            OnlineOperationBase operations = Host().DeviceModel.OnlineOperations;
            DeviceStatus status = null;

            Run(operations.BeginReadDeviceStatus(null, null, null), r => status = operations.EndReadDeviceStatus(r));

            // The DTM reports no status information but supports both reading from and writing to
            // the device.
            Assert.Equal(StatusFlag.NoStatusInformation, status.Flag);
            Assert.Equal(SupportedTransfer.ReadDevice | SupportedTransfer.WriteDevice, operations.QuerySupportedTransfers());
        }

        [Theory]
        [InlineData("PEM-1000", "1", "BRASATRA|PEM-1000|v3.00.0905|www.brasatra.example|PEM-1000|PEM-1000 DN50|FIT-101")]
        [InlineData("APC-2000ALM", "10.0.0.5", "BRASATRA|ID:0064 APC-2000ALM|v1.05.0012|www.brasatra.example|APC-2000ALM|APC-2000ALM 0-10 bar|PT-201")]
        public void HardwareScanReadsTheIdentificationObjects(string deviceType, string address, string objects)
        {
            FrameHost host = Host(deviceType, address);
            HardwareInformationBase hardware = host.DeviceModel.HardwareInformation;
            DeviceScanInfo result = null;

            Run(hardware.BeginHardwareScan(host.ActiveProtocol(), null, null, null), r => result = hardware.EndHardwareScan(r));

            // The result must be a Modbus scan info; its identification fields are joined in a
            // fixed order to compare with the row.
            ModbusDeviceScanInfo info = Assert.IsType<DeviceScanInfo<ModbusDeviceScanInfo>>(result).Info;
            Assert.Equal(objects, string.Join("|", info.VendorName, info.ProductCode, info.Revision, info.VendorUrl, info.ProductName, info.ModelName, info.UserAppName));
            Assert.Equal(address, info.Address.ToString());
            Assert.Equal(host.ActiveProtocol(), info.BusProtocolId);
            // The scan must leave no channel connection open afterwards.
            Assert.Equal(0, host.Channel.OpenConnections);
        }

        [Theory]
        [InlineData("1", "0.0.0.0")]
        [InlineData("10.0.0.5", "1")]
        public void NetworkDataHoldsAddressesAndItemsOfBothProtocols(string address, string otherAddress)
        {
            FrameHost host = Host("PEM-1000", address);
            NetworkDataBase network = host.DeviceModel.NetworkDataProvider;
            Guid active = host.ActiveProtocol();
            // The protocol not chosen by the address keeps a default address, given per row as
            // otherAddress.
            Guid other = active == ModbusSerialInfo.ProtocolId ? ModbusTCPInfo.ProtocolId : ModbusSerialInfo.ProtocolId;

            // Both lists are sorted before comparing, since only membership matters.
            Assert.Equal(new[] { ModbusSerialInfo.ProtocolId, ModbusTCPInfo.ProtocolId }.OrderBy(g => g), network.SupportedProtocols.OrderBy(g => g));
            Assert.Equal(active, network.GetAddressInfo(active).ProtocolId);
            Assert.Equal(address, network.GetAddressInfo(active).DeviceAddresses.Single().Address);
            Assert.Equal(otherAddress, network.GetAddressInfo(other).DeviceAddresses.Single().Address);
            foreach (Guid protocol in new[] { ModbusTCPInfo.ProtocolId, ModbusSerialInfo.ProtocolId })
            {
                var item = (NetworkData)network.GetNetworkDataInfo(protocol).NetworkDataItems.Single();
                // The TCP item has id 0 and the serial item id 1; GetProtocolId maps each item
                // back to its protocol and gives Guid.Empty for any other id, here 2.
                Assert.Equal(protocol == ModbusTCPInfo.ProtocolId ? 0 : 1, item.Id);
                Assert.Equal(protocol, network.GetProtocolId(item));
            }
            Assert.Equal(Guid.Empty, network.GetProtocolId(new NetworkData<ModbusNetworkData>(2, new ModbusNetworkData())));
        }

        [Theory]
        [InlineData(false, "0")]
        [InlineData(true, "32")]
        public void InstanceAndDeviceDataAreReadAndWrittenByTheFrame(bool device, string initial)
        {
            FrameHost host = Host();
            // Device data reads and writes the device, and instance data reads and writes the
            // offline dataset; FlowFor20mA starts at 32 on the device and at 0 offline.
            DataAccessBase access = device ? (DataAccessBase)host.DeviceModel.DeviceData : host.DeviceModel.InstanceData;
            DataInfo info = null;
            FdtList<ResponseInfo> read = null, written = null;
            // The unknown id must yield an error message on its own response, while the known id
            // in the same request still reads normally.
            var readRequest = new FdtList<ReadRequest>(new ReadRequest { Id = "FlowFor20mA" }, new ReadRequest { Id = "NoSuchItem" });

            Run(access.BeginGetDataInfo(null, null, null), r => info = access.EndGetDataInfo(r));
            Run(access.BeginRead(readRequest, null, null, null), r => read = access.EndRead(r));
            Run(access.BeginWrite(new FdtList<WriteRequest>(new WriteRequest { Id = "FlowFor20mA", Value = "45" }), null, null, null), r => written = access.EndWrite(r));

            Assert.Contains(info.DataItems, item => item.Id == "FlowFor20mA" && !item.IsReadOnly);
            Assert.Equal(initial, read[0].Value);
            Assert.NotNull(read[1].ErrorMessage);
            Assert.Null(written.Single().ErrorMessage);
            // The written 45 must reach register 5305 or the offline value, and then read back
            // through the same access.
            Assert.Equal("45", device ? DeviceValue(host, "register 5305") : OfflineValue(host, "FlowFor20mA"));
            Run(access.BeginRead(readRequest, null, null, null), r => read = access.EndRead(r));
            Assert.Equal("45", read[0].Value);
        }

        [Theory]
        [InlineData(1, 5, false)]
        [InlineData(2, 6, true)]
        public void ReportWritesTheDatasetIntoAFileInTheFolder(int reportId, int function, bool online)
        {
            FrameHost host = Host();
            ReportingBase reporting = host.DeviceModel.Reporting;
            // Report 1 is linked to function 5 and holds offline data; report 2 is linked to
            // function 6 and holds online data.
            var report = reporting.GetReportInfo().Single(r => r.ReportId == reportId);
            // The upload puts the device's 32 into the datasets, so the FlowFor20mA line must end
            // in ;32;m3/h whichever dataset the report uses.
            Upload(host);
            string folder = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));
            string file = null;

            // The trailing separator makes the URI name a folder, and the report file must be
            // created directly inside it.
            Run(reporting.BeginGenerateReport(reportId, new Uri(folder + Path.DirectorySeparatorChar), null, null, null), r => file = reporting.EndGenerateReport(r));

            try
            {
                Assert.Equal((function, online), (report.LinkedFunctionId, report.ContainsOnlineData));
                Assert.Equal(folder, Path.GetDirectoryName(file));
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Parameter;Value;Unit", lines[0]);
                var dataset = online ? (ParameterModelCore)host.DeviceModel.OnlineDataset : host.DeviceModel.OfflineDataset;
                // One header line plus one line per parameter of the chosen dataset.
                Assert.Equal(dataset.ParameterAccess.AllParameters.Length + 1, lines.Length);
                // The line is found by the translated label of FlowFor20mA, separated by
                // semicolons as in the header.
                Assert.Contains(lines, line => line.EndsWith(";32;m3/h") && line.StartsWith(host.DeviceModel.ResourceProvider.TranslateToken(Offline(host, "FlowFor20mA").GetProperty<SydaRio.DtmManager.Globalization.ResourceToken>(ParameterBase.LabelPropertyId))));
            }
            finally
            {
                // The folder is removed even when an assert fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PortInformationDescribesTheOnePort()
        {
            PortsBase ports = Host().DeviceModel.PortInformation;
            PortInfo info = null;

            Run(ports.BeginGetPortInfo(null, null), r => info = ports.EndGetPortInfo(r));

            Port port = info.Ports.Single();
            // The single port must report an address that is not configurable, next address 0, and
            // one physical and one data link layer.
            Assert.Equal("port_id port_label port_name port_type False 0 1 1", string.Join(" ", port.Id, port.Label, port.Name, port.Type,
                port.IsAddressConfigurable, port.NextAddress, port.PhysicalLayers.Count, port.DataLinkLayers.Count));
        }

        [Fact]
        public void FunctionInfoFollowsTheOnlineState()
        {
            FrameHost host = Host();
            DeviceModelBase model = host.DeviceModel;
            Func<string> functions = () => string.Join(" ", model.FunctionInfo.FunctionItems.Cast<UiFunction>().Select(f => f.FunctionId + ":" + f.Enabled)) + " default " + model.FunctionInfo.DefaultFunctionId;

            // Function 5 is always enabled; function 6 is enabled and becomes the default only
            // while the DTM is online, and both switch back on disconnect.
            Assert.Equal("5:True 6:False default 5", functions());
            model.CommunicationProvider.EndConnect(model.CommunicationProvider.BeginConnect(null, null));
            Assert.Equal("5:True 6:True default 6", functions());
            model.CommunicationProvider.EndDisconnect(model.CommunicationProvider.BeginDisconnect(null, null));
            Assert.Equal("5:True 6:False default 5", functions());

            // The audit trail is report based, and only function 6 takes part in it.
            Assert.Equal(SupportedAuditTrail.ReportBased, model.SupportedAuditTrail);
            Assert.Equal("5:False 6:True", string.Join(" ", model.SupportedAuditTrailFunctions.OrderBy(f => f.Key).Select(f => f.Key + ":" + f.Value)));
        }
    }
}
