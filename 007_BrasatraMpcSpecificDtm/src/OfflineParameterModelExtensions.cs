using SydaRio.DtmManager.Parameter;
using static MpcSpecific.Dtm.ExtensionBase;

namespace Brasatra.MpcSpecific.Dtm
{
    /// <summary>
    /// Extension methods that register the offline parameters of the Modbus pressure transmitter.
    /// Upload and download copy only ids that exist online and offline, so every id here is
    /// registered online as well; the online model keeps the packed values and their coefficient
    /// in step, the offline model holds plain values without rules.
    /// </summary>
    public static class OfflineParameterModelExtensions
    {
        /// <summary>
        /// Registers the damping and the pressure unit with the coefficient that carries it. The
        /// coefficient comes before the unit, so a download sets the coefficient first and the
        /// unit then patches its byte.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupMpcParameters(this OfflineParameterModel model)
        {
            model.AddFloatParameter(ParameterIds.DampingId, T(ParameterIds.DampingId), 0, C("s"));
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients0OfflineId, T(ParameterIds.AuxilaryCoefficients0Id), 0, C(""));
            model.AddEnumParameter(ParameterIds.PrimaryVariableUnitOfflineId, T(ParameterIds.PrimaryVariableUnitId), UnitsEnumeration.Entries, UnitsEnumeration.Entries[0], C(""));
        }

        /// <summary>
        /// Registers the display settings and coefficient 6 that carries them (devices whose name
        /// starts with "AP").
        /// </summary>
        /// <param name="model">The model.</param>
        public static void SetupLcdMpcParameters(this OfflineParameterModel model)
        {
            model.AddFloatParameter(ParameterIds.AuxilaryCoefficients6OfflineId, T(ParameterIds.AuxilaryCoefficients6Id), 0, C(""));
            model.AddEnumParameter(ParameterIds.LocalOperationOfflineId, T(ParameterIds.LocalOperationId), ParametersEnumeration.LocalOperations, ParametersEnumeration.LocalOperations[0], C(""));
            model.AddEnumParameter(ParameterIds.ConfigurationOfflineId, T(ParameterIds.ConfigurationId), ParametersEnumeration.Configurations, ParametersEnumeration.Configurations[0], C(""));
            model.AddEnumParameter(ParameterIds.Lcd1VariableOfflineId, T(ParameterIds.Lcd1VariableId), ParametersEnumeration.Lcd1Variables, ParametersEnumeration.Lcd1Variables[0], C(""));
            model.AddEnumParameter(ParameterIds.Lcd2VariableOfflineId, T(ParameterIds.Lcd2VariableId), ParametersEnumeration.Lcd2Variables, ParametersEnumeration.Lcd2Variables[0], C(""));
            model.AddEnumParameter(ParameterIds.DecimalPointOfflineId, T(ParameterIds.DecimalPointId), ParametersEnumeration.DecimalPoints, ParametersEnumeration.DecimalPoints[0], C(""));
        }
    }
}
