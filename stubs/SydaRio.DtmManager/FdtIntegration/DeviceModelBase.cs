// Stand-in for the DTM framework's device model base (SydaRio.DtmManager.FdtIntegration.DeviceModelBase): creation from the DTM assembly, the Create* template methods in their order, and the objects the DTM's parts share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;

using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.ParameterExposure.Reporting;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// Base of the device model of a DTM. The framework creates the class of the DTM assembly that
    /// carries <see cref="DtmDeviceModelAttribute"/> (<see cref="Create(Assembly, IDtmComponent, ICommunicationChannel)"/>),
    /// attaches the host services and calls the Create* template methods; the device model then
    /// holds the objects the DTM's parts share.
    /// </summary>
    public abstract class DeviceModelBase
    {
        #region Fields

        private readonly Dictionary<Guid, BusMappingModelBase> _busMappingModels = new Dictionary<Guid, BusMappingModelBase>();
        private readonly Dictionary<int, bool> _supportedAuditTrailFunctions = new Dictionary<int, bool>();
        private readonly ResourceProvider _resourceProvider = new ResourceProvider();
        private NetworkDataBase _networkData;

        #endregion Fields

        #region Events

        /// <summary>Raised when the offline dataset has been saved (after an upload).</summary>
        public event EventHandler OfflineDatasetSaved;

        #endregion Events

        #region Properties

        /// <summary>Gets the host services of this DTM instance.</summary>
        public IDtmComponent DtmComponent { get; private set; }

        /// <summary>Gets the frame's communication channel this DTM talks through.</summary>
        public ICommunicationChannel CommunicationChannel { get; private set; }

        /// <summary>Gets the network data (bus protocols and addresses).</summary>
        public INetworkData NetworkData
        {
            get { return _networkData; }
        }

        /// <summary>Gets the network data object with its frame entry points.</summary>
        public NetworkDataBase NetworkDataProvider
        {
            get { return _networkData; }
        }

        /// <summary>Gets the communication provider.</summary>
        public CommunicationProviderBase CommunicationProvider { get; private set; }

        /// <summary>Gets the online operations (upload, download, status).</summary>
        public OnlineOperationBase OnlineOperations { get; private set; }

        /// <summary>Gets the offline dataset.</summary>
        public OfflineParameterModel OfflineDataset { get; private set; }

        /// <summary>Gets the online dataset.</summary>
        public OnlineParameterModel OnlineDataset { get; private set; }

        /// <summary>Gets the user interface adapter (routes the UI messages of the UI functions).</summary>
        public UserInterfaceConnectorBase UserInterfaceAdapter { get; private set; }

        /// <summary>Gets the hardware scan.</summary>
        public HardwareInformationBase HardwareInformation { get; private set; }

        /// <summary>Gets the instance data exposure.</summary>
        public InstanceDataBase InstanceData { get; private set; }

        /// <summary>Gets the device data exposure.</summary>
        public DeviceDataBase DeviceData { get; private set; }

        /// <summary>Gets the reports.</summary>
        public ReportingBase Reporting { get; private set; }

        /// <summary>Gets the port information.</summary>
        public PortsBase PortInformation { get; private set; }

        /// <summary>Gets the command functions.</summary>
        public CommandFunctionBase CommandFunction { get; private set; }

        /// <summary>Gets the current function information.</summary>
        public FunctionInfo FunctionInfo { get; private set; }

        /// <summary>Gets the supported audit trail.</summary>
        public SupportedAuditTrail SupportedAuditTrail { get; private set; }

        /// <summary>Gets the functions that take part in the audit trail, with their flag.</summary>
        public IDictionary<int, bool> SupportedAuditTrailFunctions
        {
            get { return new Dictionary<int, bool>(_supportedAuditTrailFunctions); }
        }

        /// <summary>Gets the protocols a bus-mapping model is registered for.</summary>
        public IEnumerable<Guid> BusMappingProtocols
        {
            get { return _busMappingModels.Keys.ToList(); }
        }

        /// <summary>Gets the translator of the DTM's resource tokens.</summary>
        public IResourceProvider ResourceProvider
        {
            get { return _resourceProvider; }
        }

        /// <summary>Gets the culture of the DTM's texts.</summary>
        public CultureInfo CurrentCulture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>Gets the folder for the DTM's own files (bus-mapping logs).</summary>
        public string DtmRootPath
        {
            get { return Path.Combine(Path.GetTempPath(), "SydaRio.DtmManager"); }
        }

        /// <summary>Gets how often the offline dataset has been saved.</summary>
        public int OfflineDatasetSaveCount { get; private set; }

        #endregion Properties

        #region Creation

        /// <summary>
        /// Creates the device model of a DTM assembly: finds the class marked with
        /// <see cref="DtmDeviceModelAttribute"/>, creates it, attaches the host services and the
        /// frame's channel, and runs the template methods.
        /// </summary>
        /// <param name="dtmAssembly">The DTM assembly.</param>
        /// <param name="dtmComponent">The host services.</param>
        /// <param name="channel">The frame's communication channel.</param>
        /// <returns>The initialized device model.</returns>
        public static DeviceModelBase Create(Assembly dtmAssembly, IDtmComponent dtmComponent, ICommunicationChannel channel)
        {
            if (dtmAssembly == null)
            {
                throw new ArgumentNullException("dtmAssembly");
            }

            Type[] types;
            try
            {
                types = dtmAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(t => t != null).ToArray();
            }

            Type modelType = types.FirstOrDefault(t => !t.IsAbstract && typeof(DeviceModelBase).IsAssignableFrom(t)
                && t.GetCustomAttributes(typeof(DtmDeviceModelAttribute), false).Length > 0);
            if (modelType == null)
            {
                throw new InvalidOperationException("The assembly " + dtmAssembly.GetName().Name + " has no class marked [DtmDeviceModel].");
            }

            var deviceModel = (DeviceModelBase)Activator.CreateInstance(modelType);
            deviceModel.Initialize(dtmComponent, channel);
            return deviceModel;
        }

        /// <summary>
        /// Attaches the host services and the channel and calls the template methods in the order
        /// the DTM's parts need: resources; network data before the communication objects (the MPC
        /// mapping keeps the network data); the datasets; the UI adapter; the exposure objects,
        /// ports and command functions; the function info (asks the communication provider and the
        /// UI adapter); custom initialization last.
        /// </summary>
        /// <param name="dtmComponent">The host services.</param>
        /// <param name="channel">The frame's communication channel.</param>
        public void Initialize(IDtmComponent dtmComponent, ICommunicationChannel channel)
        {
            if (dtmComponent == null)
            {
                throw new ArgumentNullException("dtmComponent");
            }

            DtmComponent = dtmComponent;
            CommunicationChannel = channel;

            CreateResources();
            CreateIOConfigObjects();
            CreateCommunicationObjects();
            CreateOfflineDataset();
            CreateOnlineDataset();
            CreateUiAdapter();
            CreateDtmMessagingConnector();
            CreateParameterExposureObjects();
            CreatePorts();
            CreateCommandFunctions();
            InitializeFunctionInfo();
            CustomInitialize();
        }

        #endregion Creation

        #region Methods

        /// <summary>
        /// Gets the bus-mapping model registered for a protocol.
        /// </summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <returns>The model, or null.</returns>
        public BusMappingModelBase GetBusMappingModel(Guid protocolId)
        {
            BusMappingModelBase model;
            return _busMappingModels.TryGetValue(protocolId, out model) ? model : null;
        }

        /// <summary>
        /// Saves the offline dataset as one transaction (the instance data of the DTM).
        /// </summary>
        public void SaveOfflineDatasetWithTransaction()
        {
            OfflineDatasetSaveCount++;
            OfflineDatasetSaved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the communication provider when the DTM goes online or offline: rebuilds the
        /// function info (its enabled states depend on the online state) and tells the UIs.
        /// </summary>
        /// <param name="online">The new state.</param>
        internal void OnOnlineStateChanged(bool online)
        {
            InitializeFunctionInfo();
            if (DtmComponent.Functions != null)
            {
                DtmComponent.Functions.SendUiFunctionEvent(online ? (Fdt.Dtm.DtmEventMessage)new DtmGoOnlineEventData() : new DtmGoOfflineEventData());
            }
        }

        /// <summary>Creates the communication provider, the bus mappings and the online operations.</summary>
        protected virtual void CreateCommunicationObjects()
        {
        }

        /// <summary>Registers the resource translators.</summary>
        protected virtual void CreateResources()
        {
        }

        /// <summary>Creates the offline dataset.</summary>
        protected virtual void CreateOfflineDataset()
        {
        }

        /// <summary>Creates the online dataset.</summary>
        protected virtual void CreateOnlineDataset()
        {
        }

        /// <summary>Creates the user interface adapter.</summary>
        protected virtual void CreateUiAdapter()
        {
        }

        /// <summary>Creates the connector for messages to other DTMs.</summary>
        protected virtual void CreateDtmMessagingConnector()
        {
        }

        /// <summary>Creates the network data.</summary>
        protected virtual void CreateIOConfigObjects()
        {
        }

        /// <summary>Creates the hardware scan, instance and device data and the reports.</summary>
        protected virtual void CreateParameterExposureObjects()
        {
        }

        /// <summary>Creates the port information.</summary>
        protected virtual void CreatePorts()
        {
        }

        /// <summary>Creates the command functions.</summary>
        protected virtual void CreateCommandFunctions()
        {
        }

        /// <summary>Builds the function information; called again when the online state changes.</summary>
        protected virtual void InitializeFunctionInfo()
        {
        }

        /// <summary>Last step of the initialization.</summary>
        protected virtual void CustomInitialize()
        {
        }

        /// <summary>Sets the communication provider.</summary>
        /// <param name="provider">The provider.</param>
        protected void SetCommunicationProvider(CommunicationProviderBase provider)
        {
            CommunicationProvider = provider;
        }

        /// <summary>Registers the bus-mapping model of a protocol.</summary>
        /// <param name="protocolId">The protocol id.</param>
        /// <param name="model">The model.</param>
        protected void AddBusMappingModel(Guid protocolId, BusMappingModelBase model)
        {
            _busMappingModels[protocolId] = model;
        }

        /// <summary>Sets the online operations.</summary>
        /// <param name="onlineOperation">The online operations.</param>
        protected void SetOnlineOperations(OnlineOperationBase onlineOperation)
        {
            OnlineOperations = onlineOperation;
        }

        /// <summary>Registers a resource translator.</summary>
        /// <param name="translator">The translator.</param>
        protected void AddResourceTranslator(ResXResourceTranslator translator)
        {
            _resourceProvider.RegisterTranslator(translator);
        }

        /// <summary>Sets the offline dataset.</summary>
        /// <param name="dataset">The dataset.</param>
        protected void SetOfflineDataset(OfflineParameterModel dataset)
        {
            OfflineDataset = dataset;
        }

        /// <summary>Sets the online dataset.</summary>
        /// <param name="dataset">The dataset.</param>
        protected void SetOnlineDataset(OnlineParameterModel dataset)
        {
            OnlineDataset = dataset;
        }

        /// <summary>Sets the user interface adapter.</summary>
        /// <param name="adapter">The adapter.</param>
        protected void SetUserInterfaceAdapter(UserInterfaceConnectorBase adapter)
        {
            UserInterfaceAdapter = adapter;
        }

        /// <summary>Sets the network data.</summary>
        /// <param name="networkData">The network data.</param>
        protected void SetNetworkData(NetworkDataBase networkData)
        {
            _networkData = networkData;
        }

        /// <summary>Sets the hardware scan.</summary>
        /// <param name="hardwareInformation">The hardware scan.</param>
        protected void SetHardwareInformation(HardwareInformationBase hardwareInformation)
        {
            HardwareInformation = hardwareInformation;
        }

        /// <summary>Sets the instance data exposure.</summary>
        /// <param name="instanceData">The instance data.</param>
        protected void SetInstanceData(InstanceDataBase instanceData)
        {
            InstanceData = instanceData;
        }

        /// <summary>Sets the device data exposure.</summary>
        /// <param name="deviceData">The device data.</param>
        protected void SetDeviceData(DeviceDataBase deviceData)
        {
            DeviceData = deviceData;
        }

        /// <summary>Sets the reports.</summary>
        /// <param name="reporting">The reports.</param>
        protected void SetReporting(ReportingBase reporting)
        {
            Reporting = reporting;
        }

        /// <summary>Sets the port information.</summary>
        /// <param name="ports">The ports.</param>
        protected void SetPorts(PortsBase ports)
        {
            PortInformation = ports;
        }

        /// <summary>Sets the command functions.</summary>
        /// <param name="commandFunction">The command functions.</param>
        protected void SetCommandFunction(CommandFunctionBase commandFunction)
        {
            CommandFunction = commandFunction;
        }

        /// <summary>Sets the function information.</summary>
        /// <param name="functionInfo">The function information.</param>
        protected void SetFunctionInfo(FunctionInfo functionInfo)
        {
            FunctionInfo = functionInfo;
        }

        /// <summary>Lets a function take part in the audit trail.</summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="online">Whether the function changes device data.</param>
        protected void AddSupportedAuditTrailFunction(int functionId, bool online)
        {
            _supportedAuditTrailFunctions[functionId] = online;
        }

        /// <summary>Sets the supported audit trail.</summary>
        /// <param name="supportedAuditTrail">The audit trail.</param>
        protected void SetSupportedAuditTrail(SupportedAuditTrail supportedAuditTrail)
        {
            SupportedAuditTrail = supportedAuditTrail;
        }

        #endregion Methods
    }
}
