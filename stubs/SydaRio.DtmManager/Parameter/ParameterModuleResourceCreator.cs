// Stand-in for the DTM framework's parameter module resources (SydaRio.DtmManager.Parameter.Utilities), written from its callers.
using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.Parameter.Utilities
{
    /// <summary>Creates the translator of the parameter module's own texts.</summary>
    public static class ParameterModuleResourceCreator
    {
        /// <summary>
        /// Returns the translator of the parameter module (namespace "Parameter"); the stand-in holds no texts of its own,
        /// so its lookups fall through to the other translators.
        /// </summary>
        public static ResXResourceTranslator CreateResourceTranslator()
        {
            return new ResXResourceTranslator("Parameter", typeof(ParameterModuleResourceCreator));
        }
    }
}
