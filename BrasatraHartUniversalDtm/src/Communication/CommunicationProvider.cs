using System;
using System.Collections.Generic;
using System.Linq;
using Brasatra.HartDevice.Dtm.Shared;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.HartUniversal.Dtm.Communication
{
    /// <summary>
    /// Connects the DTM to its device over HART and checks the device type by command 0.
    /// </summary>
    class CommunicationProvider : CommunicationProviderBase
    {
        #region members

        /// <summary>The manufacturer id the devices report in command 0 (HART 7).</summary>
        internal const ushort ManufacturerId = 0x00E0;

        /// <summary>The expanded device type code of each electronics family (command 0, bytes 1-2).</summary>
        internal static readonly Dictionary<string, ushort> DeviceTypeCodes = new Dictionary<string, ushort>
        {
            { Constants.Mpc3DeviceName, 0xE1C3 }, { Constants.Mpc5DeviceName, 0xE1C5 }, { Constants.Msp1DeviceName, 0xE1D1 },
            { Constants.Mpt2DeviceName, 0xE1B2 }, { Constants.Mpt3DeviceName, 0xE1B3 }, { Constants.Mpt5DeviceName, 0xE1B5 },
            { Constants.Mpt7DeviceName, 0xE1B7 }, { Constants.Mpt8DeviceName, 0xE1B8 }, { Constants.Mpt9DeviceName, 0xE1B9 },
            { Constants.Mpt10DeviceName, 0xE1BA }, { Constants.Mpt9SilDeviceName, 0xE1E9 }, { Constants.Mpt10SilDeviceName, 0xE1EA }
        };

        #endregion

        #region constructors and destructor

        /// <summary>
        /// Initializes a new instance of the CommunicationProvider class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public CommunicationProvider(DeviceModelBase deviceModel) : base(deviceModel)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Creates the connect request to the polling address of the active HART protocol.
        /// </summary>
        protected override ConnectRequest CreateConnectRequest()
        {
            FdtList<BusCategory> protocols = DeviceModel.NetworkData.ActiveProtocols;
            if (protocols != null && protocols.Count > 0)
            {
                Guid protocol = protocols[0].ProtocolId;
                AddressInfo addressInfo = DeviceModel.NetworkData.GetAddressInfo(protocol);
                var address = addressInfo == null ? null : addressInfo.DeviceAddresses.FirstOrDefault() as DeviceAddress<byte>;
                if (address != null)
                {
                    return new HartConnectRequest(DeviceModel.DtmComponent.RuntimeInformation.DtmSystemTag, protocol, address.ProtocolSpecificDeviceAddress);
                }
            }

            throw new FdtOperationFailedException("Invalid device address.");
        }

        /// <summary>
        /// Creates the disconnect request.
        /// </summary>
        protected override DisconnectRequest CreateDisconnectRequest(Guid communicationReference)
        {
            return new HartDisconnectRequest(communicationReference);
        }

        /// <summary>
        /// Reads command 0 and the CPU revision; the device fits when it reports the expanded
        /// device type of the active model's electronics (and, from HART 7 on, the manufacturer).
        /// </summary>
        protected override void CheckDeviceType(ManualDtmOperation<DeviceTypeCheckResult> operation, Guid communicationReference)
        {
            var identifier = new HartTransactionRequest { Id = Guid.NewGuid().ToString(), CommandNumber = HartTransactions.ReadUniqueIdentifier, Data = new byte[0] };
            var cpuRevision = new HartTransactionRequest { Id = Guid.NewGuid().ToString(), CommandNumber = HartTransactions.ReadCpuRevision, Data = new byte[0] };
            try
            {
                var result = BeginCommunicationRequest(new FdtList<TransactionRequest> { identifier, cpuRevision }, communicationReference,
                    (progressInfo, state) => { }, asyncResult => { }, null);
                var responses = EndCommunicationRequest(result).OfType<HartTransactionResponse>().ToList();

                var deviceModel = (DeviceModel)DeviceModel;
                deviceModel.DeviceRevision = HartTransactions.ParseRevision(responses[0], responses[1]);
                operation.SetResult(IsExpectedDevice(responses[0], deviceModel.ElectronicType) ? DeviceTypeCheckResult.Ok : DeviceTypeCheckResult.WrongVendor);
            }
            catch (Exception ex)
            {
                DeviceModel.DtmComponent.Logger.LogError(this, ex, "Failed to communicate with device.");
                operation.SetException(ex);
            }
        }

        private static bool IsExpectedDevice(HartTransactionResponse identifier, string electronicType)
        {
            ushort expected;
            if (!HartTransactions.IsSuccess(identifier) || identifier.Data.Length < 12 || electronicType == null
                || !DeviceTypeCodes.TryGetValue(electronicType, out expected))
            {
                return false;
            }

            byte[] data = identifier.Data;
            if ((data[1] << 8 | data[2]) != expected)
            {
                return false;
            }

            // HART 7 answers carry the manufacturer in bytes 17-18.
            return data[4] < Constants.Hart7 || (data.Length >= 19 && (data[17] << 8 | data[18]) == ManufacturerId);
        }

        #endregion
    }
}
