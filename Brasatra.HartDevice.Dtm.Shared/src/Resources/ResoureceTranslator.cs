using System.Resources;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.HartDevice.Dtm.Shared.Resources
{
    /// <summary>
    /// Class for resource translator
    /// </summary>
    public static class ResoureceTranslator
    {
        /// <summary>
        /// Gets the device model translator.
        /// </summary>
        /// <param name="modulName">Name of the modul.</param>
        /// <returns>The ResXResourceTranslator</returns>
        public static ResXResourceTranslator GetDeviceModelTranslator(string modulName)
        {
            // Each call returns a new translator that reads the TextResources resources under the
            // given module name.
            return new ResXResourceTranslator(modulName, typeof(TextResources));
        }

        public static ResourceProvider GetDeviceModelResourceProvider(string modulName)
        {
            // A new provider is created on every call, with a single translator registered for the
            // module name.
            var provider = new ResourceProvider();
            provider.RegisterTranslator(new ResXResourceTranslator(modulName, typeof(TextResources)));
            return provider;
        }
    }
}
