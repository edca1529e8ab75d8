using System.IO;
using System.Xml.Serialization;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// Stores the static <see cref="Preferences"/> in UserPreferences.xml under
    /// <see cref="Preferences.DtmsTempPath"/> and reads them back.
    /// </summary>
    public class XmlOperations
    {
        /// <summary>
        /// Name of the preferences file.
        /// </summary>
        private const string PreferencesFileName = "UserPreferences.xml";

        /// <summary>
        /// The preference values as stored in the file.
        /// </summary>
        public class UserPreferences
        {
            public int ValuePrecision { get; set; }

            public int SignificantPrecision { get; set; }

            public int SelectedPrecision { get; set; }

            public int GaugePrecision { get; set; }

            public int Layout { get; set; }

            public int Language { get; set; }

            public double FontTextSize { get; set; }

            public double FontValueSize { get; set; }
        }

        /// <summary>
        /// Writes the current <see cref="Preferences"/> to the file, creating its folder when needed.
        /// </summary>
        public void SavePreferences()
        {
            var values = new UserPreferences
            {
                ValuePrecision = Preferences.ValuePrecision,
                SignificantPrecision = Preferences.SignificantPrecision,
                SelectedPrecision = Preferences.SelectedPrecision,
                GaugePrecision = Preferences.GaugePrecision,
                Layout = Preferences.Layout,
                Language = Preferences.Language,
                FontTextSize = Preferences.FontTextSize,
                FontValueSize = Preferences.FontValueSize
            };
            string path = GetPreferencesPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(UserPreferences)).Serialize(stream, values);
            }
        }

        /// <summary>
        /// Reads the stored preferences; the callers copy them into <see cref="Preferences"/>.
        /// </summary>
        public UserPreferences LoadPreferences()
        {
            using (var stream = File.OpenRead(GetPreferencesPath()))
            {
                return (UserPreferences)new XmlSerializer(typeof(UserPreferences)).Deserialize(stream);
            }
        }

        private static string GetPreferencesPath()
        {
            string folder = string.IsNullOrEmpty(Preferences.DtmsTempPath)
                ? Path.Combine(Path.GetTempPath(), "Brasatra", "DTMs")
                : Preferences.DtmsTempPath;
            return Path.Combine(folder, PreferencesFileName);
        }
    }
}
