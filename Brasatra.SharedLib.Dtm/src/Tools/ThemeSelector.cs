using System;
using System.Linq;
using System.Windows;

namespace Brasatra.SharedLib.Dtm.Tools
{
    /// <summary>
    /// Switches the theme dictionary (Gui/Themes/Light.xaml or Dark.xaml) of a user interface.
    /// </summary>
    public static class ThemeSelector
    {
        /// <summary>
        /// Replaces the theme dictionary merged into <paramref name="target"/> with the one at
        /// <paramref name="themeUri"/>; a null uri only removes the current theme.
        /// </summary>
        public static void SetCurrentThemeDictionary(FrameworkElement target, Uri themeUri)
        {
            var merged = target.Resources.MergedDictionaries;
            foreach (var theme in merged.Where(d => d.Source != null && d.Source.OriginalString.Contains("/Gui/Themes/")).ToList())
            {
                merged.Remove(theme);
            }

            if (themeUri != null)
            {
                merged.Add(new ResourceDictionary { Source = themeUri });
            }
        }
    }
}
