using System;
using System.Globalization;
using System.Resources;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.HartUniversal.Dtm.Commands
{
    /// <summary>
    /// Texts for the results of HART commands.
    /// </summary>
    public static class HartCommandExtensions
    {
        /// <summary>The DTM's texts (Resources/TextResources.resx).</summary>
        private static readonly ResourceManager TextResources = new ResourceManager("Brasatra.HartUniversal.Dtm.Resources.TextResources", typeof(HartCommandExtensions).Assembly);

        /// <summary>
        /// Gets the text shown for the result of a command: "Command 40: Command not implemented
        /// (64)". The text of the code comes from the given provider when it knows the key
        /// (ResponseCode_&lt;code&gt;), otherwise from the DTM's resources.
        /// </summary>
        /// <param name="cmd">The command number.</param>
        /// <param name="code">The response code; -1 no answer, -2 communication error, null no code.</param>
        /// <param name="resourceProvider">The provider of the user interface; may be null.</param>
        /// <returns>The text.</returns>
        public static string GetTranlatatedTextForResponseCode(this int cmd, int? code, IResourceProvider resourceProvider)
        {
            string key = "ResponseCode_" + (code.HasValue ? code.Value.ToString(CultureInfo.InvariantCulture) : "None");
            string text = resourceProvider == null ? null : resourceProvider.TranslateToken(new ResourceToken("", key));
            if (string.IsNullOrEmpty(text) || text == key)
            {
                text = TextResources.GetString(key, CultureInfo.CurrentUICulture)
                    ?? string.Format(CultureInfo.CurrentCulture, TextResources.GetString("ResponseCode_Unknown", CultureInfo.CurrentUICulture), code);
            }

            return string.Format(CultureInfo.CurrentCulture, TextResources.GetString("CommandResult", CultureInfo.CurrentUICulture), cmd, text, code);
        }
    }
}
