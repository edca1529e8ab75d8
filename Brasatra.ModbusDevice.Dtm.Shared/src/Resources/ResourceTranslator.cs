/*
 * Builds translators over the shared TextResources resources for a given module name, either as a
 * bare ResXResourceTranslator or registered inside a new ResourceProvider.
 */
namespace Brasatra.ModbusDevice.Dtm.Shared.Resources
{
    using SydaRio.DtmManager.Globalization;

    public class ResourceTranslator
    {
        public static ResXResourceTranslator GetDeviceModelTranslator(string modulName)
        {
            return new ResXResourceTranslator(modulName, typeof(Brasatra.ModbusDevice.Dtm.Shared.Resources.TextResources));
        }

        public static ResourceProvider GetDeviceModelResourceProvider(string modulName)
        {
            ResourceProvider resourceProvider = new ResourceProvider();
            // Each call creates a fresh provider holding exactly this one translator.
            resourceProvider.RegisterTranslator(new ResXResourceTranslator(modulName, typeof(Brasatra.ModbusDevice.Dtm.Shared.Resources.TextResources)));
            return resourceProvider;
        }
    }
}
