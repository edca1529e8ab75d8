using Brasatra.HartDevice.Dtm.Configuration;
using Brasatra.HartDevice.Dtm.Shared;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using MptIds = Brasatra.MptSpecific.Dtm.ParameterIds;
using MpcIds = Brasatra.MpcSpecific.Dtm.ParameterIds;
using MptEntries = Brasatra.MptSpecific.Dtm.ParametersEnumeration;

namespace Brasatra.HartUniversal.Dtm
{
    /// <summary>
    /// Device model for the HART transmitter families (Mpc pressure, Mpt temperature and Msp
    /// electronics); it builds the communication, dataset and UI objects for the active model.
    /// </summary>
    [DtmDeviceModel()]
    public class DeviceModel : DeviceModelBase
    {
        /// <summary>
        /// Function id of the offline UI editor; it ties the UiFunction to its audit-trail entry.
        /// </summary>
        private const int ShowOfflineParams = Constants.OfflineParameterUiFunctionId;

        /// <summary>
        /// Function id of the online UI editor; it ties the UiFunction to its audit-trail entry.
        /// </summary>
        private const int ShowOnlineParams = Constants.OnlineParameterUiFunctionId;

        #region Properties

        /// <summary>
        /// Gets or sets the revisions last read from the device (command 0 and the CPU revision
        /// command); null until read.
        /// </summary>
        public HartRevision DeviceRevision { get; set; }

        /// <summary>
        /// Gets the model name of the active device type, e.g. "APC-2000ALW SAFETY".
        /// </summary>
        public string DeviceName
        {
            get { return DtmComponent.RuntimeInformation.GetDeviceType(DtmComponent.RuntimeInformation.ActiveDeviceType).Identity.Name; }
        }

        /// <summary>
        /// Gets the electronics code of the active device type (Brasatra.HartDevice.Dtm.Configuration DeviceCasing), e.g. "Mpc5".
        /// </summary>
        public string ElectronicType
        {
            get { return DeviceCasing.GetDtmElectrnicType(DeviceName); }
        }

        #endregion

        #region Core implementation

        protected override void CreateCommunicationObjects()
        {
            var communicationProvider = new Communication.CommunicationProvider(this);
            // Set first: InitializeFunctionInfo asks it whether the DTM is online.
            SetCommunicationProvider(communicationProvider);

            // One mapping serves every family; the parameters a family lacks are simply not in
            // its online dataset.
            var mapping = new Communication.HartMapping();
            mapping.SetupBusMapping();
            AddBusMappingModel(Constants.HartFskProtocolId, mapping);
        }

        protected override void CreateResources()
        {
            AddResourceTranslator(HartDevice.Dtm.Shared.Resources.ResoureceTranslator.GetDeviceModelTranslator(""));
        }

        protected override void CreateOfflineDataset()
        {
            var offlineDataset = new OfflineDataset();
            offlineDataset.SetupParameters();
            SetOfflineDataset(offlineDataset);
        }

        protected override void CreateOnlineDataset()
        {
            var onlineDataset = new OnlineDataset(this);
            onlineDataset.SetupParameters();
            SetOnlineDataset(onlineDataset);
        }

        protected override void CreateUiAdapter()
        {
            SetUserInterfaceAdapter(new ParameterExposure.UserInterfaceConnector(this));
        }

        protected override void CreateIOConfigObjects()
        {
            SetNetworkData(new Communication.NetworkDataProvider(this));
        }

        protected override void InitializeFunctionInfo()
        {
            var functionInfo = new Fdt.Dtm.Functions.FunctionInfo
            {
                FunctionItems = new FdtList<Fdt.Dtm.Functions.FunctionItem>()
            };

            // The offline editor is always enabled; the online editor only while the device is
            // communicating, and it opens by default then.
            var offlineUiFunction = new Fdt.Dtm.Functions.UiFunction(ShowOfflineParams, "Offline Parameters", true, false)
            {
                Descriptor = "Editor for offline parameters.",
                ApplicationId = Fdt.ApplicationId.OfflineParameterize
            };
            var onlineUiFunction = new Fdt.Dtm.Functions.UiFunction(ShowOnlineParams, "Online Parameters", CommunicationProvider.IsDtmOnline(), false)
            {
                Descriptor = "Editor for online parameters.",
                ApplicationId = Fdt.ApplicationId.OnlineParameterize
            };
            functionInfo.FunctionItems.Add(offlineUiFunction);
            functionInfo.FunctionItems.Add(onlineUiFunction);
            AddSupportedAuditTrailFunction(ShowOfflineParams, false);
            AddSupportedAuditTrailFunction(ShowOnlineParams, true);
            functionInfo.DefaultFunctionId = CommunicationProvider.IsDtmOnline() ? onlineUiFunction.FunctionId : offlineUiFunction.FunctionId;

            SetFunctionInfo(functionInfo);
        }

        protected override void CustomInitialize()
        {
            SetSupportedAuditTrail(SupportedAuditTrail.ReportBased);
        }

        #endregion
    }

    /// <summary>
    /// Offline parameter set: the HART DTM keeps no offline parameters.
    /// </summary>
    internal class OfflineDataset : OfflineParameterModel
    {
        public void SetupParameters()
        {
            DefaultParameterGroup.Label = C("Offline Parameter");
            ApplyDefaultValues();
        }
    }

    /// <summary>
    /// Online parameter set: the dynamic variables and the loop test of every device, plus the
    /// parameters of the electronics family of the active device type.
    /// </summary>
    internal class OnlineDataset : OnlineParameterModel
    {
        private readonly DeviceModel _deviceModel;

        public OnlineDataset(DeviceModel deviceModel)
        {
            _deviceModel = deviceModel;
        }

        public void SetupParameters()
        {
            // Measured values are read only; the fixed current is only written (command 40).
            AddFloatParameter(ParameterIds.PrimaryVariableId, T(ParameterIds.PrimaryVariableId), 0, C(""), false, true, false, true, true);
            AddFloatParameter(ParameterIds.PrimaryVariableLoopCurrentId, T(ParameterIds.PrimaryVariableLoopCurrentId), 0, C("mA"), false, true, false, true, true);
            AddFloatParameter(ParameterIds.SecondaryVariableId, T(ParameterIds.SecondaryVariableId), 0, C(""), false, true, false, true, true);
            AddFloatParameter(ParameterIds.ThirdVariableId, T(ParameterIds.ThirdVariableId), 0, C(""), false, true, false, true, true);
            AddFloatParameter(ParameterIds.FourthVariableId, T(ParameterIds.FourthVariableId), 0, C(""), false, true, false, true, true);
            foreach (string id in new[] { ParameterIds.UniversalRevisionId, ParameterIds.DeviceRevisionId, ParameterIds.SoftwareRevisionId, ParameterIds.HardwareRevisionId, ParameterIds.DeviceIdentificationNumberId })
            {
                AddIntParameter(id, T(id), 0, C(""), false, true, false, true, false);
            }
            AddFloatParameter(ParameterIds.FixedCurrentId, T(ParameterIds.FixedCurrentId), 0, C("mA"), true, false, true, false, false);

            string electronicType = _deviceModel.ElectronicType ?? string.Empty;
            if (electronicType.StartsWith(Constants.MpcDeviceName))
            {
                AddFloatParameter(MpcIds.CurrentLowerTrimPointId, T(MpcIds.CurrentLowerTrimPointId), 0, C("mA"), false, true, false, true, false);
                AddFloatParameter(MpcIds.CurrentUpperTrimPointId, T(MpcIds.CurrentUpperTrimPointId), 0, C("mA"), false, true, false, true, false);
            }
            else if (electronicType.StartsWith(Constants.MptDeviceName))
            {
                AddEnumParameter(MptIds.InputRangesId, T(MptIds.InputRangesId), MptEntries.InputRanges, MptEntries.InputRanges[0], C(""));
                AddEnumParameter(MptIds.SensorConnectionsId, T(MptIds.SensorConnectionsId), MptEntries.SensorConnections, MptEntries.SensorConnections[0], C(""));
                AddEnumParameter(MptIds.CJCTypesId, T(MptIds.CJCTypesId), MptEntries.CJCTypes, MptEntries.CJCTypes[0], C(""));
                foreach (string id in new[] { MptIds.SensorLowerTrimPointInput1Id, MptIds.SensorUpperTrimPointInput1Id, MptIds.SensorLowerTrimPointInput2Id, MptIds.SensorUpperTrimPointInput2Id })
                {
                    AddFloatParameter(id, T(id), 0, C(""), false, true, false, true, false);
                }
            }

            DefaultParameterGroup.Label = C("Online Parameter");
            ApplyDefaultValues();
        }

        private static ResourceToken T(string token)
        {
            return new ResourceToken("", token);
        }
    }
}
