// Stand-in for WPF's System.Windows.Visibility (assembly PresentationCore), for running the DTM side under Mono, which has no WPF.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    /// <summary>
    /// The display state of an element.
    /// </summary>
    public enum Visibility
    {
        /// <summary>Displayed.</summary>
        Visible = 0,

        /// <summary>Not displayed, but its space is kept.</summary>
        Hidden = 1,

        /// <summary>Not displayed, and no space is kept.</summary>
        Collapsed = 2
    }
}
