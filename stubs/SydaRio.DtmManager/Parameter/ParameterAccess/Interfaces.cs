// Stand-in for the DTM framework's parameter access interfaces (SydaRio.DtmManager.Parameter.ParameterAccess), written from their callers.
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Parameter.ParameterAccess
{
    /// <summary>Looks up parameters by id.</summary>
    public interface IParameterBrowser
    {
        /// <summary>The parameter with the id, or null.</summary>
        IParameter GetParameter(string id);
    }

    /// <summary>Access to the parameters of a model or working copy.</summary>
    public interface IParameterAccess
    {
        /// <summary>The parameter with the id, or null.</summary>
        IParameter GetParameter(string id);

        /// <summary>All parameters in registration order.</summary>
        IParameter[] AllParameters { get; }
    }
}
