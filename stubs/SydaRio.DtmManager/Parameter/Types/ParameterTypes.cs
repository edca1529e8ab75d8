// Stand-in for the DTM framework's parameter interfaces and helper types (SydaRio.DtmManager.Parameter.Types), written from their callers.
using System;
using System.Collections;
using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.Parameter.Types
{
    /// <summary>Access to the numbered properties of a parameter.</summary>
    public interface IPropertyAccessor
    {
        /// <summary>True if the parameter has the property.</summary>
        bool HasProperty(ushort propertyId);

        /// <summary>Reads a property converted to <typeparamref name="T"/>; throws if the property does not exist.</summary>
        T GetProperty<T>(ushort propertyId);

        /// <summary>Writes a property (numeric values are converted to the property's type).</summary>
        void SetProperty<T>(ushort propertyId, T value);

        /// <summary>Reads a property, or returns <paramref name="defaultValue"/> if it is missing or not convertible.</summary>
        T TryGetValue<T>(ushort propertyId, T defaultValue);

        /// <summary>The type of a property, or null if the property does not exist.</summary>
        Type GetPropertyType(ushort propertyId);
    }

    /// <summary>A parameter of a parameter model or working copy.</summary>
    public interface IParameter : IPropertyAccessor
    {
        /// <summary>The parameter id.</summary>
        string Id { get; }

        /// <summary>True if a working-copy parameter holds a value that differs from its model.</summary>
        bool IsDirty { get; }
    }

    /// <summary>A parameter with a list of entries.</summary>
    public interface EnumerationTypeParameter
    {
        /// <summary>The <see cref="EnumerationEntry"/> items.</summary>
        IEnumerable Entries { get; }
    }

    /// <summary>One entry of an enumeration parameter.</summary>
    public class EnumerationEntry
    {
        /// <summary>Creates an entry.</summary>
        public EnumerationEntry(int value, ResourceToken caption)
        {
            Value = value;
            Caption = caption;
        }

        /// <summary>The numeric value.</summary>
        public int Value { get; }

        /// <summary>The text shown for the entry.</summary>
        public ResourceToken Caption { get; }

        /// <inheritdoc />
        public override string ToString() => Value + " " + Caption;
    }

    /// <summary>Describes one property change; the first argument of a reference-rule callback.</summary>
    public class PropertyChangedInfo
    {
        /// <summary>Creates the description.</summary>
        public PropertyChangedInfo(IParameter parameter, ushort propertyId, object oldValue, object newValue)
        {
            Parameter = parameter;
            PropertyId = propertyId;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>The parameter that changed (null when a rule runs at start).</summary>
        public IParameter Parameter { get; }

        /// <summary>The property that changed.</summary>
        public ushort PropertyId { get; }

        /// <summary>The value before the change.</summary>
        public object OldValue { get; }

        /// <summary>The value after the change.</summary>
        public object NewValue { get; }
    }

    /// <summary>
    /// Kind of the value a reference rule watches; a rule given with these watches and targets the value property (17).
    /// </summary>
    public enum BaseValueType
    {
        /// <summary>Value compared as text.</summary>
        String,
        /// <summary>Floating-point value.</summary>
        Float,
        /// <summary>Integer value.</summary>
        Integer,
        /// <summary>Boolean value.</summary>
        Boolean
    }
}
