using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.HartUniversal.Dtm.ParameterExposure
{
    /// <summary>
    /// The message handler of the offline UI function: the framework's page registration and
    /// apply over the offline dataset.
    /// </summary>
    public class OfflineUiMessageHandler : OfflineUiMessageHandlerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineUiMessageHandler"/> class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public OfflineUiMessageHandler(DeviceModelBase deviceModel) : base(deviceModel)
        {
        }
    }
}
