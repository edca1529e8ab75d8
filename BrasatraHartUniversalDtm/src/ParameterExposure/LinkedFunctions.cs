using Brasatra.HartDevice.Dtm.Shared;

namespace Brasatra.HartUniversal.Dtm.ParameterExposure
{
    /// <summary>
    /// Function id of the online UI function, which the UI message handler is linked to.
    /// </summary>
    internal enum LinkedFunctions
    {
        OnlineParameters = Constants.OnlineParameterUiFunctionId
    }
}
