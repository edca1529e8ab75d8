// Stand-in for the DTM framework's DTM component (SydaRio.DtmManager.FdtIntegration): the host services a device model reaches through IDtmComponent, put together from the parts the frame supplies.
using System;
using System.Collections.Generic;

using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// The host services of one DTM instance: runtime information, frame application (frame UI),
    /// logger, function events and the operation controller.
    /// </summary>
    public class DtmComponentServices : IDtmComponent
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="runtimeInformation">The runtime information.</param>
        /// <param name="frameApplication">The frame application.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="functions">The function event sink.</param>
        /// <param name="dtmOperation">The operation controller; null gives a <see cref="DtmOperationController"/>.</param>
        public DtmComponentServices(IRuntimeInformation runtimeInformation, IFrameApplication frameApplication, IDtmLogger logger,
            IDtmFunctions functions, IDtmOperationController dtmOperation)
        {
            RuntimeInformation = runtimeInformation;
            FrameApplication = frameApplication;
            Logger = logger;
            Functions = functions;
            DtmOperation = dtmOperation ?? new DtmOperationController();
        }

        /// <inheritdoc />
        public IDtmOperationController DtmOperation { get; }

        /// <inheritdoc />
        public IDtmFunctions Functions { get; }

        /// <inheritdoc />
        public IDtmLogger Logger { get; }

        /// <inheritdoc />
        public IFrameApplication FrameApplication { get; }

        /// <inheritdoc />
        public IRuntimeInformation RuntimeInformation { get; }
    }

    /// <summary>
    /// The runtime information of a DTM instance: its device types, the active one, its system
    /// tag and GUI label.
    /// </summary>
    public class DtmRuntimeInformation : IRuntimeInformation
    {
        private readonly Dictionary<string, DeviceTypeInfo> _deviceTypes = new Dictionary<string, DeviceTypeInfo>(StringComparer.Ordinal);

        /// <summary>
        /// Initializes an instance for one device type; the device type id is its name.
        /// </summary>
        /// <param name="deviceTypeName">The device type name (for example PEM-1000).</param>
        /// <param name="dtmSystemTag">The system tag of the instance.</param>
        /// <param name="dtmSystemGuiLabel">The GUI label of the instance.</param>
        public DtmRuntimeInformation(string deviceTypeName, Guid dtmSystemTag, string dtmSystemGuiLabel)
        {
            if (deviceTypeName == null)
            {
                throw new ArgumentNullException("deviceTypeName");
            }

            _deviceTypes.Add(deviceTypeName, new DeviceTypeInfo(new DeviceIdentity(deviceTypeName)));
            ActiveDeviceType = deviceTypeName;
            DtmSystemTag = dtmSystemTag;
            DtmSystemGuiLabel = dtmSystemGuiLabel;
        }

        /// <inheritdoc />
        public string ActiveDeviceType { get; }

        /// <inheritdoc />
        public string DtmSystemGuiLabel { get; }

        /// <inheritdoc />
        public Guid DtmSystemTag { get; }

        /// <inheritdoc />
        public DeviceTypeInfo GetDeviceType(string deviceTypeId)
        {
            DeviceTypeInfo info;
            if (deviceTypeId == null || !_deviceTypes.TryGetValue(deviceTypeId, out info))
            {
                throw new ArgumentException("Unknown device type " + deviceTypeId + ".", "deviceTypeId");
            }

            return info;
        }
    }
}
