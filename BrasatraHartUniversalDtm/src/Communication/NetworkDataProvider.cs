using System;
using System.Collections.Generic;
using Brasatra.HartDevice.Dtm.Shared;
using Fdt;
using Fdt.Dtm.Network;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.HartUniversal.Dtm.Communication
{
    /// <summary>
    ///     Provides the device's network information: the HART protocol with the polling address
    ///     of the device.
    /// </summary>
    internal class NetworkDataProvider : NetworkDataBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NetworkDataProvider"/> class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public NetworkDataProvider(DeviceModelBase deviceModel)
            : base(deviceModel)
        {
        }

        /// <summary>
        ///     Creates the address information: polling address 0 on HART.
        /// </summary>
        protected override Dictionary<Guid, AddressInfo> InitializeAddressInfo()
        {
            var hartAddressInfo = new AddressInfo(Constants.HartFskProtocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<byte>(0, 0))
            };

            return new Dictionary<Guid, AddressInfo> { { hartAddressInfo.ProtocolId, hartAddressInfo } };
        }

        /// <summary>
        ///     Creates the network data information: one item (id 0) for HART.
        /// </summary>
        protected override Dictionary<Guid, NetworkDataInfo> InitializeNetworkDataInfo()
        {
            var hartNetworkDataInfo = new NetworkDataInfo(Constants.HartFskProtocolId, false)
            {
                NetworkDataItems = new FdtList<NetworkDataItem>(new NetworkData<Document>(0, new Document()))
            };

            return new Dictionary<Guid, NetworkDataInfo> { { hartNetworkDataInfo.ProtocolId, hartNetworkDataInfo } };
        }

        /// <summary>
        ///     Gets the protocol of a network data item: item 0 is HART, any other id gives Guid.Empty.
        /// </summary>
        protected override Guid GetNetworkDataProtocolId(NetworkData networkData)
        {
            return networkData.Id == 0 ? Constants.HartFskProtocolId : Guid.Empty;
        }
    }
}
