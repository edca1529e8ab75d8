using System;
using System.Collections.Generic;
using Brasatra.ModbusDevice.Dtm.Shared;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Modbus;
using Fdt.Modbus;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.ModbusDevice.Dtm.Communication
{
    /// <summary>
    ///     Provides access to a device's network information (i.e. device parameters to support communications).
    /// </summary>
    /// <remarks>
    ///     This class inherits from <see cref="NetworkDataBase"/> and overrides the abstract methods.
    /// </remarks>
    internal class NetworkDataProvider : NetworkDataBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="T:Brasatra.ModbusDevice.Dtm.Communication.NetworkDataProvider"/> class.
        /// </summary>
        /// <param name="deviceModel">An instance of <see cref="DeviceModelBase"/> that contains information relevant to the device
        ///     model.</param>
        public NetworkDataProvider(DeviceModelBase deviceModel)
            : base(deviceModel)
        {
            
        }

        /// <summary>
        ///     Creates network address information for the device.
        /// </summary>
        /// <returns>Returns a <see cref="System.Collections.Generic.Dictionary{System.Guid, Fdt.Dtm.Network.AddressInfo}"/> that contains
        /// address information for a device.</returns>
        protected override Dictionary<Guid, AddressInfo> InitializeAddressInfo()
        {
            var addressInfoDictionary = new Dictionary<Guid, AddressInfo>();

            // Device address for Modbus-TCP.
            var modbusTcpAddress = new ModbusDeviceTcpAddress("0.0.0.0");
            // Each protocol gets one default address at index 0; the hardware scan reads
            // DeviceAddresses[0] for the protocol in use.
            var modbusTcpProtocolAddressInfo = new AddressInfo(ModbusTCPInfo.ProtocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<ModbusDeviceTcpAddress>(0, modbusTcpAddress))
            };
            // Adding a second entry with the same protocol id throws, so each protocol may appear
            // only once.
            addressInfoDictionary.Add(modbusTcpProtocolAddressInfo.ProtocolId, modbusTcpProtocolAddressInfo);

            //Device address for Modbus-RTU.

            var modbusSerialAddress = new ModbusDeviceSerialAddress(0x01);
            var modbusSerialProtocolAddressInfo = new AddressInfo(ModbusSerialInfo.ProtocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<ModbusDeviceSerialAddress>(0, modbusSerialAddress))
            };

            addressInfoDictionary.Add(modbusSerialProtocolAddressInfo.ProtocolId, modbusSerialProtocolAddressInfo);

            return addressInfoDictionary;
        }

        /// <summary>
        ///     Creates network data information for the device.
        /// </summary>
        /// <returns>
        ///     Returns a <see cref="System.Collections.Generic.Dictionary{System.Guid, Fdt.Dtm.Network.NetworkDataInfo}"/> that contains
        ///     network data information for a device.
        /// </returns>
        protected override Dictionary<Guid, NetworkDataInfo> InitializeNetworkDataInfo()
        {
            var networkInfoDictionary = new Dictionary<Guid, NetworkDataInfo>();

            // Network data for Modbus-TCP.
            var modbusTcpFileReference = new Document();
            var modbusTcpDeviceDescriptionReference = new ModbusNetworkData { DeviceDescriptionReference = modbusTcpFileReference };
            // The item id 0 marks TCP data and must agree with GetNetworkDataProtocolId, which
            // maps id 0 back to the TCP protocol.
            var modbusTcpNetworkDataItem = new NetworkData<ModbusNetworkData>(0,modbusTcpDeviceDescriptionReference);
            // Address info uses the same ModbusTCPInfo and ModbusSerialInfo ids, so lookups by
            // the active protocol match.
            var modbusTcpNetworkDataInfo = new NetworkDataInfo(ModbusTCPInfo.ProtocolId, false) { NetworkDataItems = new FdtList<NetworkDataItem>(modbusTcpNetworkDataItem) };

            networkInfoDictionary.Add(modbusTcpNetworkDataInfo.ProtocolId, modbusTcpNetworkDataInfo);

            // Network data for Modbus-Serial.
            var modbusSerialFileReference = new Document();
            var modbusSerialDeviceDescriptionReference = new ModbusNetworkData { DeviceDescriptionReference = modbusSerialFileReference };
            // The item id 1 marks serial data and must agree with the id-to-protocol mapping
            // below.
            var modbusSerialNetworkDataItem = new NetworkData<ModbusNetworkData>(1,modbusSerialDeviceDescriptionReference);            
            var modbusSerialNetworkDataInfo = new NetworkDataInfo(ModbusSerialInfo.ProtocolId, false) { NetworkDataItems = new FdtList<NetworkDataItem>(modbusSerialNetworkDataItem) };

            networkInfoDictionary.Add(modbusSerialNetworkDataInfo.ProtocolId, modbusSerialNetworkDataInfo);
           
            return networkInfoDictionary;
        }

        /// <summary>
        ///     Gets a <see cref="System.Guid"/> for a network data protocol.
        /// </summary>
        /// <param name="networkData">Network data that contains address info for a device.</param>
        /// <returns>Returns a <see cref="System.Guid"/> that contains a protocol identifier associated with network data.</returns>
        protected override Guid GetNetworkDataProtocolId(NetworkData networkData)
        {              
            Guid protocolId;

            // Only item ids 0 and 1 are known; any other id gives Guid.Empty.
            if (networkData.Id == 0)
            {
                protocolId = ModbusTCPInfo.ProtocolId;
            }
            else if (networkData.Id == 1)
            {
                protocolId = ModbusSerialInfo.ProtocolId;
            }
            else
            {
                protocolId = Guid.Empty;
            }
            
            return protocolId;
        }
    }
}
