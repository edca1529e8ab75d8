/*
 * Reports the device's port information to the frame. PortsProvider is built on the device model's
 * DtmOperation with GUI execution, and GetPortInfo answers each request with a single fixed port
 * description. DeviceModel.CreatePorts creates one instance with the model and registers it via
 * SetPorts.
 */
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.ModbusDevice.Dtm.Ports
{
    // Class specification for Ports.
    internal class PortsProvider : PortsBase
    {
        private readonly DeviceModelBase _deviceModel;

        /// <summary>
        /// The base receives the model's DtmOperation and the GUI execution type; the model itself
        /// is kept in _deviceModel.
        /// </summary>
        public PortsProvider(DeviceModelBase deviceModel)
            : base(deviceModel.DtmComponent.DtmOperation, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.GUI)
        {
            _deviceModel = deviceModel;
        }

        /// <summary>
        ///  Returns the port information about a device
        /// </summary>
        /// <param name="operation">
        /// The operation that receives the port information.
        /// </param>
        public override void GetPortInfo(ManualDtmOperation<PortInfo> operation)
        {
            // A null operation throws ArgumentNullException before anything is built, since
            // SetResult on it is the only way the result is delivered.
            if (operation == null)
            {
                throw new System.ArgumentNullException("operation");
            }
            // The port description is fixed: it is not address-configurable, its next address is
            // 0, and it has exactly one physical layer and one data link layer, both created with
            // Guid.Empty. Nothing here reads the model or the device state.
            var port = new Port(
                    "port_id", // id
                    "port_label", // label
                    "port_name", // name
                    "port_type",// type
                    false,// isAddressConfigurable
                    0,// nextAddress
                    new Fdt.FdtList<PhysicalLayer> //supported PhysicalLayers
                        {
                            new PhysicalLayer(System.Guid.Empty, "physicalLayer_name")
                        },
                    new Fdt.FdtList<DataLinkLayer> //supported DataLinkLayers
                        {
                            new DataLinkLayer(System.Guid.Empty, "dataLinkLayer_name")
                        });

            var portsInfo = new PortInfo(new Fdt.FdtList<Port> { port });
            // The result goes out through the operation rather than a return value; each call
            // delivers a new PortInfo holding this one port.
            operation.SetResult(portsInfo);
        }
    }
}
