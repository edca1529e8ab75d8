using SydaRio.DtmManager.Globalization;

namespace Brasatra.HartDevice.Dtm.Gui.Resources
{
    /// <summary>
    /// Translators of the HART user interface's texts.
    /// </summary>
    public static class ResoureceTranslator
    {
        /// <summary>
        /// Gets a resource provider over the user interface's texts (TextResources) for the
        /// given module name.
        /// </summary>
        /// <param name="modulName">Name of the modul; null or empty for the default module.</param>
        /// <returns>The resource provider</returns>
        public static IResourceProvider GetGuiResourceProvider(string modulName = null)
        {
            // A new provider is created on every call, with a single translator registered for the
            // module name.
            var provider = new ResourceProvider();
            provider.RegisterTranslator(new ResXResourceTranslator(modulName ?? string.Empty, typeof(TextResources)));
            return provider;
        }
    }
}
