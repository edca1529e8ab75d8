// Stand-in for the FDT 2.0 network types of namespaces Fdt.Dtm.Network, Fdt.Dtm.Network.Modbus and Fdt.Modbus (addresses, ports, scan info, protocol ids), written from the product's calls.
using System;

using Fdt.Dtm.Network;

namespace Fdt.Dtm.Network
{
    /// <summary>
    /// A bus protocol the DTM is active on.
    /// </summary>
    public class BusCategory
    {
        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public BusCategory()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        public BusCategory(Guid protocolId)
        {
            ProtocolId = protocolId;
        }

        /// <summary>Gets or sets the protocol id.</summary>
        public Guid ProtocolId { get; set; }
    }

    /// <summary>
    /// The device addresses of one protocol.
    /// </summary>
    public class AddressInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        public AddressInfo(Guid protocolId)
        {
            ProtocolId = protocolId;
            DeviceAddresses = new FdtList<DeviceAddress>();
        }

        /// <summary>Gets the protocol id.</summary>
        public Guid ProtocolId { get; }

        /// <summary>Gets or sets the device addresses.</summary>
        public FdtList<DeviceAddress> DeviceAddresses { get; set; }
    }

    /// <summary>
    /// Base of the device addresses.
    /// </summary>
    public abstract class DeviceAddress
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The address id.</param>
        protected DeviceAddress(int id)
        {
            Id = id;
        }

        /// <summary>Gets the address id.</summary>
        public int Id { get; }

        /// <summary>Gets the address as text.</summary>
        public abstract string Address { get; }
    }

    /// <summary>
    /// A device address with a protocol-specific address.
    /// </summary>
    /// <typeparam name="T">Type of the protocol-specific address.</typeparam>
    public class DeviceAddress<T> : DeviceAddress
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The address id.</param>
        /// <param name="address">The protocol-specific address.</param>
        public DeviceAddress(int id, T address)
            : base(id)
        {
            ProtocolSpecificDeviceAddress = address;
        }

        /// <summary>Gets the protocol-specific address.</summary>
        public T ProtocolSpecificDeviceAddress { get; }

        /// <summary>Gets the protocol-specific address as text.</summary>
        public override string Address
        {
            get { return ProtocolSpecificDeviceAddress == null ? null : ProtocolSpecificDeviceAddress.ToString(); }
        }
    }

    /// <summary>
    /// Base of the results of a hardware scan.
    /// </summary>
    public class DeviceScanInfo
    {
    }

    /// <summary>
    /// A hardware scan result with protocol-specific information.
    /// </summary>
    /// <typeparam name="T">Type of the protocol-specific information.</typeparam>
    public class DeviceScanInfo<T> : DeviceScanInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="info">The protocol-specific information.</param>
        public DeviceScanInfo(T info)
        {
            Info = info;
        }

        /// <summary>Gets the protocol-specific information.</summary>
        public T Info { get; }
    }

    /// <summary>
    /// A document reference.
    /// </summary>
    public class Document
    {
        /// <summary>Gets or sets the document location.</summary>
        public string Reference { get; set; }
    }

    /// <summary>
    /// Base of the network data items.
    /// </summary>
    public abstract class NetworkDataItem
    {
    }

    /// <summary>
    /// A network data item with an id.
    /// </summary>
    public class NetworkData : NetworkDataItem
    {
        /// <summary>Gets or sets the id.</summary>
        public int Id { get; set; }
    }

    /// <summary>
    /// A network data item with protocol-specific data.
    /// </summary>
    /// <typeparam name="T">Type of the protocol-specific data.</typeparam>
    public class NetworkData<T> : NetworkData
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The protocol-specific data.</param>
        public NetworkData(int id, T data)
        {
            Id = id;
            Data = data;
        }

        /// <summary>Gets the protocol-specific data.</summary>
        public T Data { get; }
    }

    /// <summary>
    /// The network data of one protocol.
    /// </summary>
    public class NetworkDataInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <param name="readOnly">Whether the data is read-only.</param>
        public NetworkDataInfo(Guid protocolId, bool readOnly)
        {
            ProtocolId = protocolId;
            ReadOnly = readOnly;
            NetworkDataItems = new FdtList<NetworkDataItem>();
        }

        /// <summary>Gets the protocol id.</summary>
        public Guid ProtocolId { get; }

        /// <summary>Gets whether the data is read-only.</summary>
        public bool ReadOnly { get; }

        /// <summary>Gets or sets the items.</summary>
        public FdtList<NetworkDataItem> NetworkDataItems { get; set; }
    }

    /// <summary>
    /// The network data of a DTM.
    /// </summary>
    public interface INetworkData
    {
        /// <summary>Gets the protocols the DTM is active on.</summary>
        FdtList<BusCategory> ActiveProtocols { get; }

        /// <summary>
        /// Gets the addresses of a protocol.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <returns>The addresses.</returns>
        AddressInfo GetAddressInfo(Guid protocolId);
    }

    /// <summary>
    /// A physical layer of a port.
    /// </summary>
    public class PhysicalLayer
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public PhysicalLayer(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>Gets the id.</summary>
        public Guid Id { get; }

        /// <summary>Gets the name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// A data link layer of a port.
    /// </summary>
    public class DataLinkLayer
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public DataLinkLayer(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>Gets the id.</summary>
        public Guid Id { get; }

        /// <summary>Gets the name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// A communication port of a device.
    /// </summary>
    public class Port
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="label">The label.</param>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="isAddressConfigurable">Whether the address can be configured.</param>
        /// <param name="nextAddress">The next free address.</param>
        /// <param name="physicalLayers">The physical layers.</param>
        /// <param name="dataLinkLayers">The data link layers.</param>
        public Port(string id, string label, string name, string type, bool isAddressConfigurable, int nextAddress,
            FdtList<PhysicalLayer> physicalLayers, FdtList<DataLinkLayer> dataLinkLayers)
        {
            Id = id;
            Label = label;
            Name = name;
            Type = type;
            IsAddressConfigurable = isAddressConfigurable;
            NextAddress = nextAddress;
            PhysicalLayers = physicalLayers;
            DataLinkLayers = dataLinkLayers;
        }

        /// <summary>Gets the id.</summary>
        public string Id { get; }

        /// <summary>Gets the label.</summary>
        public string Label { get; }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets the type.</summary>
        public string Type { get; }

        /// <summary>Gets whether the address can be configured.</summary>
        public bool IsAddressConfigurable { get; }

        /// <summary>Gets the next free address.</summary>
        public int NextAddress { get; }

        /// <summary>Gets the physical layers.</summary>
        public FdtList<PhysicalLayer> PhysicalLayers { get; }

        /// <summary>Gets the data link layers.</summary>
        public FdtList<DataLinkLayer> DataLinkLayers { get; }
    }

    /// <summary>
    /// The ports of a device.
    /// </summary>
    public class PortInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="ports">The ports.</param>
        public PortInfo(FdtList<Port> ports)
        {
            Ports = ports;
        }

        /// <summary>Gets the ports.</summary>
        public FdtList<Port> Ports { get; }
    }
}

namespace Fdt.Dtm.Network.Modbus
{
    /// <summary>
    /// Base of the Modbus device addresses.
    /// </summary>
    public abstract class ModbusDeviceAddress
    {
    }

    /// <summary>
    /// A Modbus serial line (slave) address.
    /// </summary>
    public class ModbusDeviceSerialAddress : ModbusDeviceAddress
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="address">The slave address.</param>
        public ModbusDeviceSerialAddress(byte address)
        {
            Address = address;
        }

        /// <summary>Gets the slave address.</summary>
        public byte Address { get; }

        /// <summary>Returns the slave address as decimal text.</summary>
        /// <returns>The address text.</returns>
        public override string ToString()
        {
            return Address.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A Modbus TCP address.
    /// </summary>
    public class ModbusDeviceTcpAddress : ModbusDeviceAddress
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="ipAddress">The IP address.</param>
        public ModbusDeviceTcpAddress(string ipAddress)
        {
            IpAddress = ipAddress;
        }

        /// <summary>Gets the IP address.</summary>
        public string IpAddress { get; }

        /// <summary>Returns the IP address.</summary>
        /// <returns>The address text.</returns>
        public override string ToString()
        {
            return IpAddress;
        }
    }

    /// <summary>
    /// The result of a Modbus hardware scan.
    /// </summary>
    public class ModbusDeviceScanInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="address">The device address.</param>
        /// <param name="vendorName">The vendor name.</param>
        /// <param name="productCode">The product code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="vendorUrl">The vendor URL.</param>
        /// <param name="productName">The product name.</param>
        /// <param name="modelName">The model name.</param>
        /// <param name="userAppName">The user application name.</param>
        public ModbusDeviceScanInfo(ModbusDeviceAddress address, string vendorName, string productCode, string revision,
            string vendorUrl, string productName, string modelName, string userAppName)
        {
            Address = address;
            VendorName = vendorName;
            ProductCode = productCode;
            Revision = revision;
            VendorUrl = vendorUrl;
            ProductName = productName;
            ModelName = modelName;
            UserAppName = userAppName;
        }

        /// <summary>Gets or sets the bus protocol id.</summary>
        public Guid BusProtocolId { get; set; }

        /// <summary>Gets the device address.</summary>
        public ModbusDeviceAddress Address { get; }

        /// <summary>Gets the vendor name.</summary>
        public string VendorName { get; }

        /// <summary>Gets the product code.</summary>
        public string ProductCode { get; }

        /// <summary>Gets the revision.</summary>
        public string Revision { get; }

        /// <summary>Gets the vendor URL.</summary>
        public string VendorUrl { get; }

        /// <summary>Gets the product name.</summary>
        public string ProductName { get; }

        /// <summary>Gets the model name.</summary>
        public string ModelName { get; }

        /// <summary>Gets the user application name.</summary>
        public string UserAppName { get; }
    }

    /// <summary>
    /// The Modbus network data of a device.
    /// </summary>
    public class ModbusNetworkData
    {
        /// <summary>Gets or sets the reference to the device description.</summary>
        public Document DeviceDescriptionReference { get; set; }
    }
}

namespace Fdt.Modbus
{
    /// <summary>
    /// The Modbus serial line protocol.
    /// </summary>
    public static class ModbusSerialInfo
    {
        /// <summary>The protocol id.</summary>
        public static readonly Guid ProtocolId = new Guid("59629a40-285f-11db-a98b-0800200c9a66");
    }

    /// <summary>
    /// The Modbus TCP protocol.
    /// </summary>
    public static class ModbusTCPInfo
    {
        /// <summary>The protocol id.</summary>
        public static readonly Guid ProtocolId = new Guid("59629a41-285f-11db-a98b-0800200c9a66");
    }
}
