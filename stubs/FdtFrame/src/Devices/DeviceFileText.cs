// Stand-in support: the text format shared by the device files of the device stand-ins
// (stubs/FdtFrame/devices/*.txt): one entry per line, '#' starts a comment, numbers are decimal or hex (0x...).
using System;
using System.Globalization;
using System.IO;

namespace FdtFrame.Devices
{
    /// <summary>
    /// Reads the entries of a device file and parses its numbers.
    /// </summary>
    internal static class DeviceFileText
    {
        /// <summary>
        /// Hands each entry of the file to <paramref name="readEntry"/>: the line without its comment, and its words. A
        /// failing entry is reported with its file and line.
        /// </summary>
        internal static void Read(string path, Action<string, string[]> readEntry)
        {
            var lines = File.ReadAllLines(path);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                var hash = line.IndexOf('#');
                if (hash >= 0)
                {
                    line = line.Substring(0, hash);
                }

                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                try
                {
                    readEntry(line, words);
                }
                catch (Exception e)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "{0}({1}): {2} ({3})", path, i + 1, e.Message, lines[i].Trim()), e);
                }
            }
        }

        /// <summary>Parses a decimal or hex (0x...) integer.</summary>
        internal static long Integer(string word)
        {
            if (word.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return long.Parse(word.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return long.Parse(word, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses a float with a dot.</summary>
        internal static float Float(string word)
        {
            return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
