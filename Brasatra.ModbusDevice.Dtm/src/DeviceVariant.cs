/*
 * Builds the DTM device model that the framework assembles through its Create overrides, which
 * wire up communication, datasets, UI, network data, parameter exposure, ports and command
 * functions. Each of those helpers is constructed with this model. The active device type's
 * identity name is mapped through Configuration.DeviceCasing.GetDtmElectrnicType, and a switch on
 * the result picks the bus mapping and the offline and online parameter sets.
 * InitializeFunctionInfo publishes an offline and an online parameter editor, and their enabled
 * state and default selection depend on whether the DTM is online and whether each editor has
 * already run. The online dataset also holds rule callbacks that validate a string as a Boolean
 * and copy values between string and Boolean parameters.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Modbus;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Rules;
using SydaRio.DtmManager.Parameter.Types;

namespace Brasatra.ModbusDevice.Dtm
{
    /// <summary>
    /// Device model for the Modbus device; every Create override builds its helper around this
    /// instance and then registers it through the matching Set or Add call.
    /// </summary>
    [DtmDeviceModel()]
    public class DeviceModel : DeviceModelBase
    {
        /// <summary>
        /// Function ids of the two editors; InitializeFunctionInfo uses each one as both the
        /// UiFunction id and the audit-trail function id, and the state helpers look up execution
        /// history by it.
        /// </summary>
        private const int ShowOfflineParams = 5;
        private const int ShowOnlineParams = 6;

        public bool ShowWarningPopupWhenDataFormatIsNotOk = true;

        #region Properties

        /// <summary>
        /// OfflineUiMessageHandler returns this value as-is in its InitDeviceRevisionResponse;
        /// nothing in this file assigns it.
        /// </summary>
        public Shared.DeviceRevision DeviceRevision { get; set; }
        #endregion

        #region Core implementation

        /// <summary>
        /// Registers the communication provider first, then the bus mapping for the detected
        /// electronic type, then the online operations.
        /// </summary>
        protected override void CreateCommunicationObjects()
        {
            // register communication provider
            var communicationProvider = new Communication.CommunicationProvider(this);
            SetCommunicationProvider(communicationProvider);

            // register mapping models
            var deviceName = Configuration.DeviceCasing.GetDtmElectrnicType(DtmComponent.RuntimeInformation.GetDeviceType(DtmComponent.RuntimeInformation.ActiveDeviceType).Identity.Name);
            // The switch has no default, so for any electronic type not listed here no bus mapping
            // model is added.
            switch (deviceName)
            {
                case "PEM-1000":
                case "PEM-0500":
                    var mapping1 = new PemSpecific.Dtm.Mappings.PemMapping();
                    mapping1.SetupBusMapping();
                    // The same mapping instance is registered under both the Modbus serial and the
                    // Modbus TCP protocol ids, so both transports share one mapping object.
                    AddBusMappingModel(ModbusSerialInfo.ProtocolId, mapping1);
                    AddBusMappingModel(ModbusTCPInfo.ProtocolId, mapping1);
                    break;
                case "Mpc3Modbus":
                    // Unlike the PEM mapping, this one is constructed with the NetworkData value
                    // the model holds at this moment.
                    var mapping2 = new MpcSpecific.Dtm.Mappings.MpcMapping(NetworkData);
                    mapping2.SetupBusMapping();
                    AddBusMappingModel(ModbusSerialInfo.ProtocolId, mapping2);
                    AddBusMappingModel(ModbusTCPInfo.ProtocolId, mapping2);
                    break;
            }

            // register online operations
            var onlineOperation = new Communication.OnlineOperation(this);
            SetOnlineOperations(onlineOperation);
        }

        protected override void CreateResources()
        {
            AddResourceTranslator(Shared.Resources.ResourceTranslator.GetDeviceModelTranslator(""));
        }

        protected override void CreateOfflineDataset()
        {
            // Parameters and default values are filled in before the dataset is handed to the base
            // class.
            var offlineDataset = new OfflineDataset(this);
            offlineDataset.SetupParameters();
            SetOfflineDataset(offlineDataset);
        }

        protected override void CreateOnlineDataset()
        {
            // As with the offline dataset, setup completes before SetOnlineDataset registers it.
            var onlineDataset = new OnlineDataset(this);
            onlineDataset.SetupParameters();
            SetOnlineDataset(onlineDataset);
        }

        protected override void CreateUiAdapter()
        {
            var uiAdapter = new ParameterExposure.UserInterfaceConnector(this);
            SetUserInterfaceAdapter(uiAdapter);
        }

        /// <summary>
        /// Left empty, so no messaging connector is created here.
        /// </summary>
        protected override void CreateDtmMessagingConnector()
        {
        }

        protected override void CreateIOConfigObjects()
        {
            var networkData = new Communication.NetworkDataProvider(this);
            SetNetworkData(networkData);
        }

        /// <summary>
        /// InstanceData and DeviceData both run their operations with the GUI execution type, which
        /// their constructors pass to their base classes.
        /// </summary>
        protected override void CreateParameterExposureObjects()
        {
            var information = new Communication.HardwareInformation(this);
            SetHardwareInformation(information);

            var instanceData = new ParameterExposure.InstanceData(this);
            SetInstanceData(instanceData);

            var deviceData = new ParameterExposure.DeviceData(this);
            SetDeviceData(deviceData);

            var reporting = new ParameterExposure.Reporting(this);
            SetReporting(reporting);
        }

        protected override void CreatePorts()
        {
            var portsProvider = new Ports.PortsProvider(this);
            SetPorts(portsProvider);
        }

        protected override void CreateCommandFunctions()
        {
            var commandFunctionProvider = new Functions.CommandFunctionProvider(this);
            SetCommandFunction(commandFunctionProvider);
        }

        /// <summary>
        /// Builds the function list with the offline editor first and the online editor second.
        /// Each UiFunction takes its enabled state from the matching Get…UiFunctionState helper.
        /// The default function is the online editor if IsDtmOnline is true at this moment, and the
        /// offline editor otherwise. Example: online with neither editor run yet gives both editors
        /// enabled and a default id of ShowOnlineParams (6).
        /// </summary>
        protected override void InitializeFunctionInfo()
        {
            var functionInfo = new Fdt.Dtm.Functions.FunctionInfo
            {
                FunctionItems = new FdtList<Fdt.Dtm.Functions.FunctionItem>()
            };

            var offlineState = GetOfflineUiFunctionState(ShowOfflineParams);
            var firstUiFunction = new Fdt.Dtm.Functions.UiFunction(ShowOfflineParams, "Offline Parameters", offlineState, false) { Descriptor = "Editor for offline parameters.", ApplicationId = Fdt.ApplicationId.OfflineParameterize  };

            var onlineState = GetOnlineUiFunctionState(ShowOnlineParams);

            var secondUiFunction = new Fdt.Dtm.Functions.UiFunction(ShowOnlineParams, "Online Parameters", onlineState, false) { Descriptor = "Editor for online parameters.", ApplicationId = Fdt.ApplicationId.OnlineParameterize };

            functionInfo.FunctionItems.Add(firstUiFunction);
            functionInfo.FunctionItems.Add(secondUiFunction);
            // The audit-trail flag is false for the offline editor and true for the online one;
            // the shared ids tie each entry to its UiFunction.
            AddSupportedAuditTrailFunction(ShowOfflineParams, false); // ref. to firstUiFunction
            AddSupportedAuditTrailFunction(ShowOnlineParams, true);  // ref to secondUiFunction
            functionInfo.DefaultFunctionId = CommunicationProvider.IsDtmOnline() ? secondUiFunction.FunctionId : firstUiFunction.FunctionId;

            SetFunctionInfo(functionInfo);
        }

        protected override void CustomInitialize()
        {
            SetSupportedAuditTrail(SupportedAuditTrail.ReportBased);
        }

        /// <summary>
        /// Enabled only until the offline editor has run once: not yet executed gives true,
        /// executed gives false; the online state plays no part.
        /// </summary>
        private bool GetOfflineUiFunctionState(int functionId)
        {
            // offline parameters tab is enabled if not visited (not activated) yet
            var hasFunctionExecuted = UserInterfaceAdapter.HasUiFunctionExecuted(functionId);
            return !hasFunctionExecuted;
        }

        /// <summary>
        /// Three outcomes: offline gives false whatever the history; online but already executed
        /// gives false; online and not yet executed gives true.
        /// </summary>
        private bool GetOnlineUiFunctionState(int functionId)
        {
            if (!CommunicationProvider.IsDtmOnline()) { return false; } //online parameters tab is only available when the device is communicating online

            var hasFunctionExecuted = UserInterfaceAdapter.HasUiFunctionExecuted(functionId);
            if (hasFunctionExecuted) { return false; }

            return true;
        }
        #endregion
    }
    /// <summary>
    /// Offline parameter set for the detected electronic type, filled by SetupParameters after
    /// construction; the model reference is used only to read the active device type.
    /// </summary>
    internal class OfflineDataset : OfflineParameterModel
    {
        private readonly DeviceModel _deviceModel;

        public OfflineDataset(DeviceModel deviceModel)
        {
            _deviceModel = deviceModel;
        }

        public void SetupParameters()
        {
            // The raw identity name is kept because the prefix check below tests it, while the
            // switch uses the mapped electronic type.
            var deviceName = _deviceModel.DtmComponent.RuntimeInformation.GetDeviceType(_deviceModel.DtmComponent.RuntimeInformation.ActiveDeviceType).Identity.Name;
            // Both PEM types share one offline set; an unrecognized type adds no device parameters
            // but still gets the group label and the defaults below.
            switch  (Configuration.DeviceCasing.GetDtmElectrnicType(deviceName))
            {

                case "PEM-1000":
                case "PEM-0500":
                    PemSpecific.Dtm.OfflineParameterModelExtensions.SetupPemParameters(this);
                    break;
                case "Mpc3Modbus":
                    MpcSpecific.Dtm.OfflineParameterModelExtensions.SetupMpcParameters(this);
                    if (deviceName.StartsWith("AP"))
                    {
                        MpcSpecific.Dtm.OfflineParameterModelExtensions.SetupLcdMpcParameters(this);
                    }
                    break;
            }

            DefaultParameterGroup.Label = C("Offline Parameter");
            // Runs last, so it covers every parameter added by the setup calls above.
            ApplyDefaultValues();
        }
    }

    /// <summary>
    /// Online counterpart of OfflineDataset. Each PEM type gets its own specific setup, and three
    /// rule callbacks link a string parameter to Boolean parameters.
    /// </summary>
    internal class OnlineDataset : OnlineParameterModel
    {
        /// <summary>
        /// Compared against targetPropertyId in MapToString to choose which property is copied.
        /// </summary>
        private const ushort ValuePropertyId = 17;
        private const ushort IsInsecurePropertyId = 6;

        private readonly DeviceModel _deviceModel;

        public OnlineDataset(DeviceModel deviceModel)
        {
            _deviceModel = deviceModel;
        }

        public void SetupParameters()
        {
            var deviceName = _deviceModel.DtmComponent.RuntimeInformation.GetDeviceType(_deviceModel.DtmComponent.RuntimeInformation.ActiveDeviceType).Identity.Name;
            // Unlike the offline set, each PEM type adds the common PEM parameters followed by its
            // own specific set; the Mpc branch again checks the raw name for the prefix.
            switch (Configuration.DeviceCasing.GetDtmElectrnicType(deviceName))
            {
                case "PEM-1000":
                    PemSpecific.Dtm.OnlineParameterModelExtensions.SetupPemParameters(this);
                    PemSpecific.Dtm.OnlineParameterModelExtensions.SetupPem1000SpecificParameters(this);
                    break;
                case "PEM-0500":
                    PemSpecific.Dtm.OnlineParameterModelExtensions.SetupPemParameters(this);
                    PemSpecific.Dtm.OnlineParameterModelExtensions.SetupPem500SpecificParameters(this);
                    break;
                case "Mpc3Modbus":
                    MpcSpecific.Dtm.OnlineParameterModelExtensions.SetupMpcParameters(this);
                    if (deviceName.StartsWith("AP"))
                    {
                        MpcSpecific.Dtm.OnlineParameterModelExtensions.SetupLcdMpcParameters(this);
                    }
                    break;
            }
            
            DefaultParameterGroup.Label = C("Online Parameter");
            ApplyDefaultValues();
        }

        /// <summary>
        /// Marks a string parameter valid only if bool.TryParse accepts its value, meaning "true"
        /// or "false" in any letter case with surrounding whitespace ignored. Any other text,
        /// including empty or null, sets IsValid to false with the Validation_InvalidStringValue
        /// token. A target that is not a StringOnlineParameter is left untouched. Example: " False
        /// " is valid, "0" is not.
        /// </summary>
        private void ValidateStringParam(PropertyChangedInfo propertyChangedInfo,
            IList<IParameter> referencingParameters, IParameter targetParameter, object state)
        {
            var targetStringParam = targetParameter as StringOnlineParameter;
            if (targetStringParam == null)
            {
                return;
            }

            bool bBoolVal;
            if (!bool.TryParse(targetStringParam.Value, out bBoolVal))
            {
                targetStringParam.IsValid = false;
                targetStringParam.ValidationError = new ResourceToken("",
                    "Validation_InvalidStringValue");
                return;
            }

            targetStringParam.IsValid = true;
            targetStringParam.ValidationError = null;
        }

        /// <summary>
        /// Copies the first referencing parameter with Id "StringParam" into the Boolean target
        /// when its text parses; targetPropertyId is not examined. A missing source or target, or
        /// unparsable text, leaves the target unchanged. For example, "TRUE" sets true while "yes"
        /// changes nothing.
        /// </summary>
        private void MapFromString(PropertyChangedInfo propertyChangedInfo,
            IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            var sourceStringParam = referencingParameters.FirstOrDefault(p => p.Id == "StringParam") as StringOnlineParameter;
            var targetBoolParam = targetParameter as BoolOnlineParameter;
            if (sourceStringParam == null || targetBoolParam == null)
            {
                return;
            }

            bool bBoolVal;
            if (bool.TryParse(sourceStringParam.Value, out bBoolVal))
            {
                targetBoolParam.Value = bBoolVal;
            }
        }

        /// <summary>
        /// Copies from the referencing parameter with Id "BoolParam1" into the string target,
        /// choosing the property by targetPropertyId; any other id does nothing.
        /// </summary>
        private void MapToString(PropertyChangedInfo propertyChangedInfo,
            IList<IParameter> referencingParameters, IParameter targetParameter, ushort targetPropertyId, object state)
        {
            var targetStringParam = targetParameter as StringOnlineParameter;
            var sourceBoolParam = referencingParameters.FirstOrDefault(p => p.Id == "BoolParam1") as BoolOnlineParameter;
            if (targetStringParam == null || sourceBoolParam == null)
            {
                return;
            }

            if (targetPropertyId == ValuePropertyId)
            {
                // Invariant-culture formatting yields "True" or "False", and both
                // ValidateStringParam and MapFromString accept these.
                targetStringParam.Value = sourceBoolParam.Value.ToString(CultureInfo.InvariantCulture);
            }
            else if (targetPropertyId == IsInsecurePropertyId)
            {
                targetStringParam.IsInsecure = sourceBoolParam.IsInsecure;
            }
        }
    }
}
