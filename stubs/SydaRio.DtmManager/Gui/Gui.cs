// Stand-in for the non-WPF types of the DTM framework's GUI namespace (SydaRio.DtmManager.Gui), written from their callers.
using System;

namespace SydaRio.DtmManager.Gui
{
    /// <summary>How a user interface works with the data sets.</summary>
    public enum OperationMode
    {
        /// <summary>Edits the offline data set.</summary>
        Offline,
        /// <summary>Works on the device; all pages are applied together.</summary>
        Online,
        /// <summary>Works on the device; each page applies its own changes.</summary>
        SingleParameterBasedOnline,
        /// <summary>Changes are applied on explicit user action only.</summary>
        Manual
    }

    /// <summary>Marks a class holding the ids of the functions a DTM can execute.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExecutableFunctionIdConstantsAttribute : Attribute
    {
    }

    /// <summary>Marks a constant that is the id of a function a DTM can execute.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class ExecutableFunctionIdAttribute : Attribute
    {
    }
}
