// Stand-in for the FDT frame application's DTM host: loads a DTM assembly, creates its device model for one device type through the framework, and gives it the frame's services and a channel to a device stand-in (HART when the DTM declares a HART protocol, Modbus otherwise).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using Fdt.Modbus;

using FdtFrame.Devices;

using SydaRio.DtmManager.FdtIntegration;

namespace FdtFrame
{
    /// <summary>
    /// One DTM instance in the frame, with the device it talks to.
    /// </summary>
    public sealed class FrameHost
    {
        #region Constructors

        private FrameHost(DeviceModelBase deviceModel, DeviceChannel channel, ConsoleLogger logger,
            UiFunctionEventSink events, ConsoleFrameApplication frameApplication)
        {
            DeviceModel = deviceModel;
            Channel = channel;
            Logger = logger;
            Events = events;
            FrameApplication = frameApplication;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// The HART protocols of FDT (HART FSK, and the basic HART protocol): a DTM whose network
        /// data supports one of them talks to a HART device.
        /// </summary>
        public static readonly Guid[] HartProtocolIds = { new Guid("98503b8f-0ffb-4eb7-bb67-f4d6bd16db8d"), new Guid("036d1498-387b-11d4-86e1-00e0987270b9") };

        #endregion Fields

        #region Properties

        /// <summary>Gets the device model of the DTM.</summary>
        public DeviceModelBase DeviceModel { get; }

        /// <summary>Gets the Modbus device stand-in, or null for a HART DTM.</summary>
        public ModbusDeviceSimulator Device
        {
            get { return Channel.Device; }
        }

        /// <summary>Gets the HART device stand-in, or null for a Modbus DTM.</summary>
        public HartDeviceSimulator HartDevice
        {
            get { return Channel.HartDevice; }
        }

        /// <summary>Gets the frame's channel to the device.</summary>
        public DeviceChannel Channel { get; }

        /// <summary>Gets the frame's logger.</summary>
        public ConsoleLogger Logger { get; }

        /// <summary>Gets the UI function events the DTM sent.</summary>
        public UiFunctionEventSink Events { get; }

        /// <summary>Gets the frame application (frame UI).</summary>
        public ConsoleFrameApplication FrameApplication { get; }

        #endregion Properties

        #region Creation

        /// <summary>
        /// Loads a DTM assembly and creates its device model; see
        /// <see cref="Create(Assembly, string, string, string)"/>.
        /// </summary>
        /// <param name="dtmAssemblyPath">Path of the DTM assembly.</param>
        /// <param name="deviceTypeName">The device type name (for example PEM-1000 or APC-2000ALM).</param>
        /// <param name="deviceFile">The device stand-in's data file.</param>
        /// <param name="busAddress">The bus address: a serial address (1..247) or an IP address (Modbus TCP); the polling address for HART.</param>
        /// <returns>The host.</returns>
        public static FrameHost Create(string dtmAssemblyPath, string deviceTypeName, string deviceFile, string busAddress)
        {
            return Create(Assembly.LoadFrom(Path.GetFullPath(dtmAssemblyPath)), deviceTypeName, deviceFile, busAddress);
        }

        /// <summary>
        /// Creates the device model of a DTM assembly for a device type: the runtime information
        /// names the device type (also the GUI label), the channel answers from the device
        /// stand-in loaded from <paramref name="deviceFile"/> (a HART device when the DTM's network
        /// data supports a HART protocol, a Modbus device otherwise), and the bus address becomes
        /// the first device address of the active protocol (HART polling address, Modbus serial, or
        /// Modbus TCP for an IP address).
        /// </summary>
        /// <param name="dtmAssembly">The DTM assembly.</param>
        /// <param name="deviceTypeName">The device type name.</param>
        /// <param name="deviceFile">The device stand-in's data file.</param>
        /// <param name="busAddress">The bus address.</param>
        /// <returns>The host.</returns>
        public static FrameHost Create(Assembly dtmAssembly, string deviceTypeName, string deviceFile, string busAddress)
        {
            var channel = new DeviceChannel();
            var logger = new ConsoleLogger();
            var events = new UiFunctionEventSink();
            var frameApplication = new ConsoleFrameApplication();
            var runtime = new DtmRuntimeInformation(deviceTypeName, Guid.NewGuid(), deviceTypeName);
            var component = new DtmComponentServices(runtime, frameApplication, logger, events, new DtmOperationController());

            DeviceModelBase deviceModel = DeviceModelBase.Create(dtmAssembly, component, channel);
            if (HartProtocol(deviceModel) != Guid.Empty)
            {
                channel.HartDevice = HartDeviceSimulator.Load(deviceFile);
            }
            else
            {
                channel.Device = ModbusDeviceSimulator.Load(deviceFile);
            }

            SetBusAddress(deviceModel, busAddress);
            return new FrameHost(deviceModel, channel, logger, events, frameApplication);
        }

        /// <summary>
        /// Makes the protocol of a bus address active and sets the address as its first device
        /// address: for a HART DTM the HART polling address, otherwise an address with a dot is a
        /// Modbus TCP (IP) address, anything else a Modbus serial address.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <param name="busAddress">The bus address.</param>
        public static void SetBusAddress(DeviceModelBase deviceModel, string busAddress)
        {
            NetworkDataBase networkData = deviceModel.NetworkDataProvider;
            if (networkData == null)
            {
                throw new InvalidOperationException("The DTM has no network data.");
            }

            Guid protocolId = HartProtocol(deviceModel);
            DeviceAddress address;
            if (protocolId != Guid.Empty)
            {
                address = new DeviceAddress<byte>(0, byte.Parse(busAddress, NumberStyles.Integer, CultureInfo.InvariantCulture));
            }
            else if (busAddress != null && busAddress.Contains("."))
            {
                protocolId = ModbusTCPInfo.ProtocolId;
                address = new DeviceAddress<ModbusDeviceTcpAddress>(0, new ModbusDeviceTcpAddress(busAddress));
            }
            else
            {
                byte serialAddress;
                if (!byte.TryParse(busAddress, NumberStyles.Integer, CultureInfo.InvariantCulture, out serialAddress))
                {
                    throw new ArgumentException("Not a bus address: " + busAddress, "busAddress");
                }

                protocolId = ModbusSerialInfo.ProtocolId;
                address = new DeviceAddress<ModbusDeviceSerialAddress>(0, new ModbusDeviceSerialAddress(serialAddress));
            }

            networkData.SetActiveProtocol(protocolId);
            networkData.SetDeviceAddress(protocolId, address);
        }

        /// <summary>
        /// Gets the HART protocol the DTM's network data supports.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <returns>The protocol id, or Guid.Empty for a DTM that does not speak HART.</returns>
        public static Guid HartProtocol(DeviceModelBase deviceModel)
        {
            NetworkDataBase networkData = deviceModel.NetworkDataProvider;
            return networkData == null ? Guid.Empty : networkData.SupportedProtocols.FirstOrDefault(HartProtocolIds.Contains);
        }

        #endregion Creation

        #region Methods

        /// <summary>
        /// Gets the active protocol of the DTM.
        /// </summary>
        /// <returns>The protocol id, or Guid.Empty.</returns>
        public Guid ActiveProtocol()
        {
            BusCategory category = DeviceModel.NetworkData.ActiveProtocols.FirstOrDefault();
            return category == null ? Guid.Empty : category.ProtocolId;
        }

        /// <summary>
        /// Waits for an operation for at most <paramref name="timeout"/>.
        /// </summary>
        /// <param name="asyncResult">The operation.</param>
        /// <param name="timeout">The time to wait.</param>
        /// <returns>True when the operation completed in time.</returns>
        public static bool Wait(IAsyncResult asyncResult, TimeSpan timeout)
        {
            return asyncResult.IsCompleted || asyncResult.AsyncWaitHandle.WaitOne(timeout);
        }

        #endregion Methods
    }
}
