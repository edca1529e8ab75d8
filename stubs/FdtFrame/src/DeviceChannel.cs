// Stand-in for the FDT frame's communication channel (the parent of the DTM on the bus): connections and transactions answered by the device stand-in (Modbus or HART) in the same process.
using System;
using System.Collections.Generic;

using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Communication.Modbus;
using Fdt.Dtm.Network.Modbus;

using FdtFrame.Devices;

namespace FdtFrame
{
    /// <summary>
    /// The frame's channel to one simulated Modbus or HART device: a connect request must name the
    /// device's serial address (when the device has one) or its polling address; every transaction
    /// is answered by the device.
    /// </summary>
    public sealed class DeviceChannel : ICommunicationChannel
    {
        #region Fields

        private readonly object _sync = new object();
        private readonly HashSet<Guid> _connections = new HashSet<Guid>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="device">The device behind the channel.</param>
        public DeviceChannel(ModbusDeviceSimulator device)
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
        }

        /// <summary>
        /// Initializes a new instance whose device the host sets once it knows the DTM's protocol.
        /// </summary>
        internal DeviceChannel()
        {
        }

        /// <summary>
        /// Initializes a new instance with a HART device.
        /// </summary>
        /// <param name="hartDevice">The HART device behind the channel.</param>
        public DeviceChannel(HartDeviceSimulator hartDevice)
        {
            HartDevice = hartDevice ?? throw new ArgumentNullException(nameof(hartDevice));
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the Modbus device behind the channel, or null.</summary>
        public ModbusDeviceSimulator Device { get; internal set; }

        /// <summary>Gets the HART device behind the channel, or null.</summary>
        public HartDeviceSimulator HartDevice { get; internal set; }

        /// <summary>Gets the number of open connections.</summary>
        public int OpenConnections
        {
            get
            {
                lock (_sync)
                {
                    return _connections.Count;
                }
            }
        }

        /// <summary>Gets the number of transactions answered so far.</summary>
        public int TransactionCount { get; private set; }

        #endregion Properties

        #region ICommunicationChannel

        /// <inheritdoc />
        public Guid Connect(ConnectRequest request)
        {
            if (HartDevice != null)
            {
                var hartRequest = request as HartConnectRequest;
                if (hartRequest == null)
                {
                    throw new FdtOperationFailedException("The channel is a HART channel; it cannot connect with " + (request == null ? "no request" : request.GetType().Name) + ".");
                }

                if (hartRequest.PollingAddress != HartDevice.PollingAddress)
                {
                    throw new FdtOperationFailedException("No device answers at polling address " + hartRequest.PollingAddress + ".");
                }
            }
            else
            {
                var modbusRequest = request as ModbusConnectRequest;
                if (modbusRequest == null)
                {
                    throw new FdtOperationFailedException("The channel is a Modbus channel; it cannot connect with " + (request == null ? "no request" : request.GetType().Name) + ".");
                }

                var serialAddress = modbusRequest.DeviceAddress as ModbusDeviceSerialAddress;
                byte deviceAddress = Device.GetSetting("address");
                if (serialAddress != null && deviceAddress != 0 && serialAddress.Address != deviceAddress)
                {
                    throw new FdtOperationFailedException("No device answers at serial address " + serialAddress.Address + ".");
                }
            }

            var reference = Guid.NewGuid();
            lock (_sync)
            {
                _connections.Add(reference);
            }

            return reference;
        }

        /// <inheritdoc />
        public void Disconnect(DisconnectRequest request)
        {
            lock (_sync)
            {
                if (request == null || !_connections.Remove(request.CommunicationReference))
                {
                    throw new FdtOperationFailedException("No open connection to close.");
                }
            }
        }

        /// <inheritdoc />
        public FdtList<TransactionResponse> Transact(Guid communicationReference, FdtList<TransactionRequest> requests)
        {
            lock (_sync)
            {
                if (!_connections.Contains(communicationReference))
                {
                    throw new FdtOperationFailedException("No open connection " + communicationReference + ".");
                }
            }

            var responses = new FdtList<TransactionResponse>();
            foreach (TransactionRequest request in requests)
            {
                responses.Add(HartDevice != null ? HartDevice.Answer(request) : Device.Answer(request));
                lock (_sync)
                {
                    TransactionCount++;
                }
            }

            return responses;
        }

        #endregion ICommunicationChannel
    }
}
