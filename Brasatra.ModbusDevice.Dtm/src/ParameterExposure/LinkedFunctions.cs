using Brasatra.ModbusDevice.Dtm.Shared;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    /// <summary>
    /// Function ids of the two UI functions, which the reports and the UI message handlers are
    /// linked to.
    /// </summary>
    internal enum LinkedFunctions
    {
        OfflineParameters = Constants.OfflineParameterUiFunctionId,
        OnlineParameters = Constants.OnlineParameterUiFunctionId
    }
}
