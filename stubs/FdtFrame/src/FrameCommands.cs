// Stand-in for the FDT frame application's calls to a DTM, one console command per frame call (connect, check, upload, download, status, scan, network, report, ports, params, set, functions, ui, disconnect).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;

using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Interfaces.Base;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure.Reporting;

namespace FdtFrame
{
    /// <summary>
    /// Runs the frame's console commands against one DTM instance and prints each result as
    /// plain text, one item per line.
    /// </summary>
    public sealed class FrameCommands
    {
        #region Fields

        /// <summary>How long the frame waits for the device type check.</summary>
        public static readonly TimeSpan CheckTimeout = TimeSpan.FromSeconds(5);

        /// <summary>How long the frame waits for any other DTM operation.</summary>
        public static readonly TimeSpan OperationTimeout = TimeSpan.FromSeconds(60);

        private readonly FrameHost _host;
        private readonly TextWriter _output;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="host">The DTM host.</param>
        /// <param name="output">Where results are printed.</param>
        public FrameCommands(FrameHost host, TextWriter output)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _output = output ?? throw new ArgumentNullException(nameof(output));
        }

        #endregion Constructors

        #region Properties

        private DeviceModelBase Model
        {
            get { return _host.DeviceModel; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs one command line; an unknown command or a failure prints an error.
        /// </summary>
        /// <param name="line">The command line.</param>
        /// <returns>False for quit.</returns>
        public bool Execute(string line)
        {
            string[] words = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            string command = words[0].ToLowerInvariant();
            try
            {
                switch (command)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "functions":
                        Functions();
                        break;
                    case "connect":
                        Guid reference = Model.CommunicationProvider.EndConnect(Model.CommunicationProvider.BeginConnect(null, null));
                        Print("connected: " + reference);
                        break;
                    case "disconnect":
                        Model.CommunicationProvider.EndDisconnect(Model.CommunicationProvider.BeginDisconnect(null, null));
                        Print("disconnected");
                        break;
                    case "check":
                        Check();
                        break;
                    case "upload":
                        Upload();
                        break;
                    case "download":
                        Download();
                        break;
                    case "status":
                        Status();
                        break;
                    case "scan":
                        Scan();
                        break;
                    case "network":
                        Network();
                        break;
                    case "report":
                        Report(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
                        break;
                    case "ports":
                        Ports();
                        break;
                    case "params":
                        Params(words.Length > 1 ? words[1].ToLowerInvariant() : "offline");
                        break;
                    case "set":
                        if (words.Length < 3)
                        {
                            throw new ArgumentException("usage: set ID VALUE");
                        }

                        Set(words[1], string.Join(" ", words.Skip(2)));
                        break;
                    case "ui":
                        if (words.Length < 3)
                        {
                            throw new ArgumentException("usage: ui FUNCTIONID FILE");
                        }

                        UiMessage(int.Parse(words[1], CultureInfo.InvariantCulture), string.Join(" ", words.Skip(2)));
                        break;
                    default:
                        Print("error: unknown command '" + words[0] + "' (functions, connect, check, upload, download, status, scan, network, report FOLDER, ports, params online|offline, set ID VALUE, ui FUNCTIONID FILE, disconnect, quit)");
                        break;
                }
            }
            catch (Exception exception)
            {
                Print("error: " + command + ": " + ConsoleLogger.Describe(exception));
            }

            return true;
        }

        private void Functions()
        {
            FunctionInfo info = Model.FunctionInfo;
            if (info == null)
            {
                Print("functions: none");
                return;
            }

            foreach (FunctionItem item in info.FunctionItems)
            {
                var uiFunction = item as UiFunction;
                Print(uiFunction == null
                    ? string.Format(CultureInfo.InvariantCulture, "function {0}\t{1}", item.FunctionId, item.Label)
                    : string.Format(CultureInfo.InvariantCulture, "function {0}\t{1}\tenabled={2}\t{3}\t{4}",
                        item.FunctionId, item.Label, uiFunction.Enabled, uiFunction.ApplicationId, uiFunction.Descriptor));
            }

            Print("default function: " + info.DefaultFunctionId);
            Print("audit trail: " + Model.SupportedAuditTrail + " (functions " +
                string.Join(", ", Model.SupportedAuditTrailFunctions.Select(f => f.Key + (f.Value ? " online" : " offline"))) + ")");
        }

        private void Check()
        {
            IAsyncResult asyncResult = Model.CommunicationProvider.BeginCheckDeviceType(null, null);
            if (!FrameHost.Wait(asyncResult, CheckTimeout))
            {
                Print("error: check: the device type check gave no result within " + CheckTimeout.TotalSeconds + " s"
                    + (_host.Logger.LastError == null ? string.Empty : "; the DTM logged " + _host.Logger.LastError));
                return;
            }

            DeviceTypeCheckResult result = Model.CommunicationProvider.EndCheckDeviceType(asyncResult);
            Print("check: " + result);
            object revision = Model.GetType().GetProperty("DeviceRevision")?.GetValue(Model, null);
            if (revision != null)
            {
                Print("device revision: " + revision);
            }
        }

        private void Upload()
        {
            OnlineOperationBase operations = Required(Model.OnlineOperations, "online operations");
            IAsyncResult asyncResult = operations.BeginReadDataFromDevice(null, null, null);
            WaitFor(asyncResult, "upload");
            operations.EndReadDataFromDevice(asyncResult);
            Print("upload: done (" + Model.OfflineDataset.ParameterAccess.AllParameters.Length + " offline parameters, "
                + ErrorCount(Model.OnlineDataset) + " online parameters with errors)");
        }

        private void Download()
        {
            OnlineOperationBase operations = Required(Model.OnlineOperations, "online operations");
            IAsyncResult asyncResult = operations.BeginWriteDataToDevice(null, null, null);
            WaitFor(asyncResult, "download");
            operations.EndWriteDataToDevice(asyncResult);
            Print("download: done (" + ErrorCount(Model.OnlineDataset) + " online parameters with errors)");
        }

        private void Status()
        {
            OnlineOperationBase operations = Required(Model.OnlineOperations, "online operations");
            IAsyncResult asyncResult = operations.BeginReadDeviceStatus(null, null, null);
            WaitFor(asyncResult, "status");
            DeviceStatus status = operations.EndReadDeviceStatus(asyncResult);
            Print("status: " + status.Flag);
            Print("transfers: " + operations.QuerySupportedTransfers());
            Print("online: " + Model.CommunicationProvider.IsDtmOnline());
        }

        private void Scan()
        {
            HardwareInformationBase hardware = Required(Model.HardwareInformation, "hardware information");
            IAsyncResult asyncResult = hardware.BeginHardwareScan(_host.ActiveProtocol(), null, null, null);
            WaitFor(asyncResult, "scan");
            DeviceScanInfo scanInfo = hardware.EndHardwareScan(asyncResult);
            var modbus = scanInfo as DeviceScanInfo<ModbusDeviceScanInfo>;
            if (modbus == null)
            {
                Print("scan: " + (scanInfo == null ? "no device found" : scanInfo.GetType().Name));
                return;
            }

            ModbusDeviceScanInfo info = modbus.Info;
            Print("scan: address " + info.Address + " protocol " + ProtocolName(info.BusProtocolId));
            Print("vendor name: " + info.VendorName);
            Print("product code: " + info.ProductCode);
            Print("revision: " + info.Revision);
            Print("vendor url: " + info.VendorUrl);
            Print("product name: " + info.ProductName);
            Print("model name: " + info.ModelName);
            Print("user application name: " + info.UserAppName);
        }

        private void Network()
        {
            NetworkDataBase networkData = Required(Model.NetworkDataProvider, "network data");
            Print("active protocol: " + string.Join(", ", networkData.ActiveProtocols.Select(p => ProtocolName(p.ProtocolId))));
            foreach (Guid protocolId in networkData.SupportedProtocols)
            {
                AddressInfo addressInfo = networkData.GetAddressInfo(protocolId);
                foreach (DeviceAddress address in addressInfo.DeviceAddresses)
                {
                    Print("address\t" + ProtocolName(protocolId) + "\t" + address.Id + "\t" + address.Address);
                }
            }

            foreach (NetworkDataInfo info in networkData.NetworkDataInfos)
            {
                foreach (NetworkDataItem item in info.NetworkDataItems)
                {
                    var data = item as NetworkData;
                    Print("network data\t" + ProtocolName(info.ProtocolId) + "\titem " + (data == null ? "?" : data.Id.ToString(CultureInfo.InvariantCulture))
                        + "\tbelongs to " + (data == null ? "?" : ProtocolName(networkData.GetProtocolId(data))) + (info.ReadOnly ? "\tread-only" : string.Empty));
                }
            }
        }

        private void Report(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentException("usage: report FOLDER");
            }

            ReportingBase reporting = Required(Model.Reporting, "reports");
            string directory = Path.GetFullPath(folder);
            Directory.CreateDirectory(directory);
            IList<ExecutableReportInfo> reports = reporting.GetReportInfo();
            foreach (ExecutableReportInfo report in reports)
            {
                IAsyncResult asyncResult = reporting.BeginGenerateReport(report.ReportId, new Uri(directory + Path.DirectorySeparatorChar), null, null, null);
                WaitFor(asyncResult, "report");
                string file = reporting.EndGenerateReport(asyncResult);
                Print(string.Format(CultureInfo.InvariantCulture, "report {0}\t{1}\tfunction {2}\t{3}", report.ReportId, Translate(report.Name), report.LinkedFunctionId, file));
            }

            Print("reports: " + reports.Count);
        }

        private void Ports()
        {
            PortsBase ports = Required(Model.PortInformation, "port information");
            IAsyncResult asyncResult = ports.BeginGetPortInfo(null, null);
            WaitFor(asyncResult, "ports");
            PortInfo portInfo = ports.EndGetPortInfo(asyncResult);
            foreach (Port port in portInfo.Ports)
            {
                Print(string.Format(CultureInfo.InvariantCulture, "port\t{0}\t{1}\t{2}\t{3}\taddress configurable={4}\tnext address={5}\tphysical layers={6}\tdata link layers={7}",
                    port.Id, port.Label, port.Name, port.Type, port.IsAddressConfigurable, port.NextAddress,
                    port.PhysicalLayers == null ? 0 : port.PhysicalLayers.Count, port.DataLinkLayers == null ? 0 : port.DataLinkLayers.Count));
            }

            Print("ports: " + portInfo.Ports.Count);
        }

        /// <summary>
        /// Sends the request held in <paramref name="file"/> (DataContract XML; its type is named by the root element or by
        /// i:type and resolved against the connector's known types) to UI function <paramref name="functionId"/>, as a user
        /// interface would, and prints the response.
        /// </summary>
        private void UiMessage(int functionId, string file)
        {
            var connector = Required(Model.UserInterfaceAdapter, "user interface connector");
            IList<Type> knownTypes = connector.KnownMessageTypes;
            DtmRequestMessage request;
            using (XmlReader reader = XmlReader.Create(file))
            {
                reader.MoveToContent();
                var serializer = new DataContractSerializer(typeof(DtmRequestMessage), knownTypes);
                if (!serializer.IsStartObject(reader))
                {
                    serializer = knownTypes.Where(t => typeof(DtmRequestMessage).IsAssignableFrom(t))
                        .Select(t => new DataContractSerializer(t, knownTypes))
                        .FirstOrDefault(s => s.IsStartObject(reader))
                        ?? throw new ArgumentException("no known request type has the root element " + reader.LocalName + " (" + reader.NamespaceURI + ")");
                }

                request = (DtmRequestMessage)serializer.ReadObject(reader);
            }

            DtmResponseMessage response = connector.SendMessage(functionId, request);
            Print("response: " + (response == null ? "(none)" : response.GetType().FullName));
            if (response == null)
            {
                return;
            }

            if (response.GetType().IsDefined(typeof(DataContractAttribute), false))
            {
                var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
                using (XmlWriter writer = XmlWriter.Create(_output, settings))
                {
                    new DataContractSerializer(response.GetType(), knownTypes).WriteObject(writer, response);
                }

                Print(string.Empty);
                return;
            }

            // A response without a data contract: each property, with lists and data contract values written out.
            foreach (PropertyInfo property in response.GetType().GetProperties())
            {
                object value = property.GetValue(response);
                var items = value as System.Collections.IEnumerable;
                if (items == null || value is string)
                {
                    PrintValue(property.Name, value, knownTypes);
                    continue;
                }

                Print(property.Name);
                foreach (object item in items)
                {
                    PrintValue("  -", item, knownTypes);
                }
            }
        }

        private void PrintValue(string name, object value, IList<Type> knownTypes)
        {
            if (value == null || !value.GetType().IsDefined(typeof(DataContractAttribute), false))
            {
                Print(name + "\t" + value);
                return;
            }

            Print(name);
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter writer = XmlWriter.Create(_output, settings))
            {
                new DataContractSerializer(value.GetType(), knownTypes).WriteObject(writer, value);
            }

            Print(string.Empty);
        }

        private void Params(string which)
        {
            ParameterModelCore dataset = Dataset(which);
            foreach (IParameter parameter in dataset.ParameterAccess.AllParameters)
            {
                var baseProperties = parameter as IBaseProperties;
                string line = parameter.Id + "\t" + ValueText(parameter) + "\t" + Translate(baseProperties == null ? null : baseProperties.Unit);
                var online = parameter as IOnlineProperties;
                if (online != null && online.IsInsecure)
                {
                    line += "\tinsecure";
                }

                string error = ErrorText(parameter);
                if (!string.IsNullOrEmpty(error))
                {
                    line += "\terror: " + error;
                }

                Print(line);
            }
        }

        private void Set(string id, string text)
        {
            IParameter parameter = Model.OfflineDataset.ParameterAccess.GetParameter(id);
            if (parameter == null)
            {
                throw new ArgumentException("no offline parameter '" + id + "'");
            }

            var valueProperties = parameter as IValueProperties;
            if (valueProperties == null)
            {
                throw new ArgumentException("parameter '" + id + "' has no value");
            }

            valueProperties.SetValue(Parse(parameter, text));
            string validation = parameter.HasProperty(ParameterBase.ValidationErrorPropertyId)
                ? Translate(parameter.GetProperty<ResourceToken>(ParameterBase.ValidationErrorPropertyId))
                : null;
            Print("set " + id + " = " + ValueText(parameter) + (string.IsNullOrEmpty(validation) ? string.Empty : "\tinvalid: " + validation));
        }

        private object Parse(IParameter parameter, string text)
        {
            var enumeration = parameter as EnumerationParameter;
            if (enumeration != null)
            {
                List<EnumerationEntry> entries = enumeration.Entries.Cast<EnumerationEntry>().ToList();
                int number;
                EnumerationEntry entry = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                    ? entries.FirstOrDefault(e => e.Value == number)
                    : entries.FirstOrDefault(e => string.Equals(Translate(e.Caption), text, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(e.Caption == null ? null : e.Caption.ToString(), text, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    throw new ArgumentException("'" + text + "' is no entry of " + parameter.Id + " (" +
                        string.Join(", ", entries.Select(e => e.Value + " " + Translate(e.Caption))) + ")");
                }

                return entry.Value;
            }

            var typed = parameter as ParameterBase;
            Type type = typed == null ? typeof(string) : typed.ValueType;
            if (type == typeof(bool))
            {
                if (text == "1" || text == "0")
                {
                    return text == "1";
                }

                return bool.Parse(text);
            }

            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private ParameterModelCore Dataset(string which)
        {
            switch (which)
            {
                case "online":
                    return Required(Model.OnlineDataset, "online dataset");
                case "offline":
                    return Required(Model.OfflineDataset, "offline dataset");
                default:
                    throw new ArgumentException("usage: params online|offline");
            }
        }

        private string ValueText(IParameter parameter)
        {
            var enumeration = parameter as EnumerationParameter;
            if (enumeration != null)
            {
                EnumerationEntry entry = enumeration.SelectedEntry;
                return enumeration.Value.ToString(CultureInfo.InvariantCulture) + (entry == null ? string.Empty : " (" + Translate(entry.Caption) + ")");
            }

            var valueProperties = parameter as IValueProperties;
            object value = valueProperties == null ? null : valueProperties.GetValue();
            return value == null ? "(none)" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string ErrorText(IParameter parameter)
        {
            if (!parameter.HasProperty(ParameterBase.ErrorInfoPropertyId))
            {
                return null;
            }

            try
            {
                return parameter.GetProperty<string>(ParameterBase.ErrorInfoPropertyId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int ErrorCount(ParameterModelCore dataset)
        {
            return dataset == null ? 0 : dataset.ParameterAccess.AllParameters.Count(p => !string.IsNullOrEmpty(ErrorText(p)));
        }

        private string Translate(ResourceToken token)
        {
            return token == null ? string.Empty : Model.ResourceProvider.TranslateToken(token);
        }

        private static string ProtocolName(Guid protocolId)
        {
            if (protocolId == Fdt.Modbus.ModbusSerialInfo.ProtocolId)
            {
                return "Modbus serial";
            }

            if (protocolId == Fdt.Modbus.ModbusTCPInfo.ProtocolId)
            {
                return "Modbus TCP";
            }

            return protocolId.ToString();
        }

        private static void WaitFor(IAsyncResult asyncResult, string what)
        {
            if (!FrameHost.Wait(asyncResult, OperationTimeout))
            {
                throw new TimeoutException("the " + what + " gave no result within " + OperationTimeout.TotalSeconds + " s");
            }
        }

        private static T Required<T>(T value, string what)
            where T : class
        {
            if (value == null)
            {
                throw new InvalidOperationException("the DTM has no " + what);
            }

            return value;
        }

        private void Print(string text)
        {
            _output.WriteLine(text);
            _output.Flush();
        }

        #endregion Methods
    }
}
