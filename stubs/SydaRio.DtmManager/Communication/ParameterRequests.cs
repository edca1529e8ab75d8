// Stand-in for the DTM framework's parameter read/write requests (SydaRio.DtmManager.Communication), written from their callers.
using Fdt.Frame.AuditTrail;

namespace SydaRio.DtmManager.Communication
{
    /// <summary>
    /// Asks a communication job to read or write one parameter.
    /// </summary>
    public class ParameterRequest
    {
        /// <summary>Gets or sets the id of the parameter.</summary>
        public string ParameterId { get; set; }
    }

    /// <summary>
    /// Asks a communication job to read one parameter from the device.
    /// </summary>
    public class ParameterReadRequest : ParameterRequest
    {
    }

    /// <summary>
    /// Asks a communication job to write one parameter (its working-copy value) to the device.
    /// </summary>
    public class ParameterWriteRequest : ParameterRequest
    {
        /// <summary>Gets or sets the value before the change, for the audit trail.</summary>
        public ParameterDescription ParameterOriginalValue { get; set; }
    }
}
