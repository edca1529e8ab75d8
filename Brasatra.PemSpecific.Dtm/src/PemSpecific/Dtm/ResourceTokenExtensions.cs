using SydaRio.DtmManager.Globalization;

namespace PemSpecific.Dtm
{
    /// <summary>
    /// Extension forms of ExtensionBase.C and T, for calls such as "m3/h".C() and id.T().
    /// </summary>
    public static class ResourceTokenExtensions
    {
        /// <summary>
        /// A constant token: the text is shown as it is.
        /// </summary>
        public static ResourceToken C(this string constant)
        {
            return ExtensionBase.C(constant);
        }

        /// <summary>
        /// A token translated through the device model's resources.
        /// </summary>
        public static ResourceToken T(this string constant)
        {
            return ExtensionBase.T(constant);
        }
    }
}
