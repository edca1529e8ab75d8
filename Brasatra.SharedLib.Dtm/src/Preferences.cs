using System.IO;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// The display preferences of the DTM user interfaces, shared by all of them in the process.
    /// <see cref="XmlOperations"/> stores them in UserPreferences.xml under <see cref="DtmsTempPath"/>.
    /// </summary>
    public static class Preferences
    {
        /// <summary>
        /// Folder of UserPreferences.xml; a temporary folder until a user interface sets it.
        /// </summary>
        public static string DtmsTempPath { get; set; } = Path.Combine(Path.GetTempPath(), "Brasatra", "DTMs");

        /// <summary>
        /// Folder the DTM assemblies are loaded from.
        /// </summary>
        public static string DtmsRootPath { get; set; }

        public static int ValuePrecision { get; set; } = 2;

        public static int SignificantPrecision { get; set; } = 3;

        public static int SelectedPrecision { get; set; }

        public static int GaugePrecision { get; set; } = 1;

        /// <summary>
        /// Index into the theme list of the user interfaces.
        /// </summary>
        public static int Layout { get; set; }

        public static int Language { get; set; }

        public static double FontTextSize { get; set; } = 12d;

        public static double FontValueSize { get; set; } = 14d;
    }
}
