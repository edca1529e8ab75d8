// Stand-in for the DTM framework's parameter property interfaces (SydaRio.DtmManager.Parameter.Interfaces.Base), written from their callers.
using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.Parameter.Interfaces.Base
{
    /// <summary>Properties every parameter has.</summary>
    public interface IBaseProperties
    {
        /// <summary>The label.</summary>
        ResourceToken Label { get; }

        /// <summary>The unit.</summary>
        ResourceToken Unit { get; }

        /// <summary>True if the user may edit the parameter.</summary>
        bool IsEditable { get; }

        /// <summary>True if the value passed validation.</summary>
        bool IsValid { get; }
    }

    /// <summary>Untyped access to the value.</summary>
    public interface IValueProperties
    {
        /// <summary>Returns the value.</summary>
        object GetValue();

        /// <summary>Sets the value (converted to the parameter's type).</summary>
        void SetValue(object value);
    }

    /// <summary>Properties of parameters read from a device.</summary>
    public interface IOnlineProperties
    {
        /// <summary>True if the value could not be confirmed by the device.</summary>
        bool IsInsecure { get; }
    }
}
