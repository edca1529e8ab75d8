namespace Brasatra.HartDevice.Dtm.Gui.Resources
{
    /// <summary>
    /// Names the HART user interface's DTM types are described with.
    /// </summary>
    public static class DtmTypeGenerator
    {
        /// <summary>
        /// The module name of the user interface's texts (the default module).
        /// </summary>
        public const string AssemblyResourceName = "";
    }
}
