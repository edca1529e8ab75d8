// Stand-in for the DTM framework's NetworkDataBase (SydaRio.DtmManager.FdtIntegration): the DTM's bus protocols, addresses and network data items, with entry points for the frame.
using System;
using System.Collections.Generic;
using System.Linq;

using Fdt;
using Fdt.Dtm.Network;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// Holds the address info and network data info the DTM defines (asked once from the
    /// overrides) and the protocols the frame made active.
    /// </summary>
    public abstract class NetworkDataBase : INetworkData
    {
        #region Fields

        private readonly object _sync = new object();
        private readonly FdtList<BusCategory> _activeProtocols = new FdtList<BusCategory>();
        private Dictionary<Guid, AddressInfo> _addressInfo;
        private Dictionary<Guid, NetworkDataInfo> _networkDataInfo;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        protected NetworkDataBase(DeviceModelBase deviceModel)
        {
            DeviceModel = deviceModel;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Gets the protocols the DTM is active on; the frame sets them.</summary>
        public FdtList<BusCategory> ActiveProtocols
        {
            get { return _activeProtocols; }
        }

        /// <summary>Gets the protocols the DTM has address info for.</summary>
        public IEnumerable<Guid> SupportedProtocols
        {
            get { return AddressInfos.Keys.ToList(); }
        }

        /// <summary>Gets the network data info of every protocol.</summary>
        public IEnumerable<NetworkDataInfo> NetworkDataInfos
        {
            get { return NetworkDataInfoByProtocol.Values.ToList(); }
        }

        private Dictionary<Guid, AddressInfo> AddressInfos
        {
            get
            {
                lock (_sync)
                {
                    if (_addressInfo == null)
                    {
                        _addressInfo = InitializeAddressInfo() ?? new Dictionary<Guid, AddressInfo>();
                    }

                    return _addressInfo;
                }
            }
        }

        private Dictionary<Guid, NetworkDataInfo> NetworkDataInfoByProtocol
        {
            get
            {
                lock (_sync)
                {
                    if (_networkDataInfo == null)
                    {
                        _networkDataInfo = InitializeNetworkDataInfo() ?? new Dictionary<Guid, NetworkDataInfo>();
                    }

                    return _networkDataInfo;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the addresses of a protocol.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <returns>The addresses, or null when the DTM has none for the protocol.</returns>
        public AddressInfo GetAddressInfo(Guid protocolId)
        {
            AddressInfo info;
            return AddressInfos.TryGetValue(protocolId, out info) ? info : null;
        }

        /// <summary>
        /// Gets the network data of a protocol.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <returns>The network data, or null.</returns>
        public NetworkDataInfo GetNetworkDataInfo(Guid protocolId)
        {
            NetworkDataInfo info;
            return NetworkDataInfoByProtocol.TryGetValue(protocolId, out info) ? info : null;
        }

        /// <summary>
        /// Gets the protocol a network data item belongs to (asks the DTM).
        /// </summary>
        /// <param name="networkData">The item.</param>
        /// <returns>The protocol id.</returns>
        public Guid GetProtocolId(NetworkData networkData)
        {
            return GetNetworkDataProtocolId(networkData);
        }

        /// <summary>
        /// Makes a protocol the (only) active one (frame call).
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        public void SetActiveProtocol(Guid protocolId)
        {
            if (GetAddressInfo(protocolId) == null)
            {
                throw new ArgumentException("The DTM has no address info for protocol " + protocolId + ".", "protocolId");
            }

            _activeProtocols.Clear();
            _activeProtocols.Add(new BusCategory(protocolId));
        }

        /// <summary>
        /// Sets the first device address of a protocol (frame call).
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <param name="address">The address.</param>
        public void SetDeviceAddress(Guid protocolId, DeviceAddress address)
        {
            AddressInfo info = GetAddressInfo(protocolId);
            if (info == null)
            {
                throw new ArgumentException("The DTM has no address info for protocol " + protocolId + ".", "protocolId");
            }

            if (info.DeviceAddresses == null)
            {
                info.DeviceAddresses = new FdtList<DeviceAddress>();
            }

            if (info.DeviceAddresses.Count == 0)
            {
                info.DeviceAddresses.Add(address);
            }
            else
            {
                info.DeviceAddresses[0] = address;
            }
        }

        /// <summary>
        /// Creates the address info of every protocol the DTM supports.
        /// </summary>
        /// <returns>The address info by protocol id.</returns>
        protected abstract Dictionary<Guid, AddressInfo> InitializeAddressInfo();

        /// <summary>
        /// Creates the network data info of every protocol the DTM supports.
        /// </summary>
        /// <returns>The network data info by protocol id.</returns>
        protected abstract Dictionary<Guid, NetworkDataInfo> InitializeNetworkDataInfo();

        /// <summary>
        /// Tells the protocol of a network data item.
        /// </summary>
        /// <param name="networkData">The item.</param>
        /// <returns>The protocol id.</returns>
        protected abstract Guid GetNetworkDataProtocolId(NetworkData networkData);

        #endregion Methods
    }
}
