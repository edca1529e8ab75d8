using Brasatra.HartDevice.Dtm.Shared;

namespace Brasatra.HartUniversal.Dtm.ParameterExposure
{
    /// <summary>
    /// Function ids of the two UI functions, which the UI message handlers are linked to.
    /// </summary>
    internal enum LinkedFunctions
    {
        OfflineParameters = Constants.OfflineParameterUiFunctionId,
        OnlineParameters = Constants.OnlineParameterUiFunctionId
    }
}
