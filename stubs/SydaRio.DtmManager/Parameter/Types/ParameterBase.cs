// Stand-in for the DTM framework's parameter base (SydaRio.DtmManager.Parameter.Types): a numbered property bag with a typed value.
using System;
using System.Collections.Generic;
using System.Globalization;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Interfaces.Base;

namespace SydaRio.DtmManager.Parameter.Types
{
    /// <summary>
    /// Common base of all parameter classes. Properties by id: 2 label, 3 unit, 6 insecure (data uncertain),
    /// 13 validation error token, 14 error information text, 17 value; any other id exists once it has been set.
    /// A working-copy parameter keeps only the properties written to it and reads the rest from its model parameter.
    /// </summary>
    public abstract class ParameterBase : IParameter, IBaseProperties, IValueProperties
    {
        /// <summary>Id of the label property.</summary>
        public const ushort LabelPropertyId = 2;
        /// <summary>Id of the unit property.</summary>
        public const ushort UnitPropertyId = 3;
        /// <summary>Id of the insecure (data uncertain) property.</summary>
        public const ushort InsecurePropertyId = 6;
        /// <summary>Id of the validation error token property.</summary>
        public const ushort ValidationErrorPropertyId = 13;
        /// <summary>Id of the error information text property.</summary>
        public const ushort ErrorInfoPropertyId = 14;
        /// <summary>Id of the value property.</summary>
        public const ushort ValuePropertyId = 17;

        private Dictionary<ushort, object> _properties = new Dictionary<ushort, object>();

        /// <summary>Creates a parameter holding its standard properties.</summary>
        protected ParameterBase(string id, ResourceToken label, object defaultValue, ResourceToken unit, Type valueType)
        {
            Id = id;
            ValueType = valueType;
            DefaultValue = ConvertTo(defaultValue, valueType);
            _properties[LabelPropertyId] = label;
            _properties[UnitPropertyId] = unit;
            _properties[InsecurePropertyId] = false;
            _properties[ValidationErrorPropertyId] = null;
            _properties[ErrorInfoPropertyId] = null;
            _properties[ValuePropertyId] = DefaultValue;
            IsEditable = true;
            IsValid = true;
            Visible = true;
        }

        #region Plumbing

        /// <summary>The model parameter a working-copy parameter reads through to; null in a model.</summary>
        internal ParameterBase Origin { get; private set; }

        /// <summary>The model or working copy holding this parameter.</summary>
        internal ParameterContainer Container { get; set; }

        private object SyncRoot => (object)Container?.SyncRoot ?? this;

        /// <summary>The properties written to this instance (for a working copy: the local changes).</summary>
        internal IDictionary<ushort, object> LocalProperties => _properties;

        /// <summary>Creates an empty working-copy parameter of the same type over this one.</summary>
        internal ParameterBase CreateWorkingCopyParameter()
        {
            var copy = (ParameterBase)MemberwiseClone();
            copy._properties = new Dictionary<ushort, object>();
            copy.Origin = this;
            copy.Container = null;
            return copy;
        }

        /// <summary>Drops the local changes of a working-copy parameter.</summary>
        internal void ResetToOrigin()
        {
            lock (SyncRoot)
            {
                _properties.Clear();
                IsValid = Origin.IsValid;
                Visible = Origin.Visible;
            }
        }

        private bool TryRead(ushort propertyId, out object value)
        {
            lock (SyncRoot)
            {
                if (_properties.TryGetValue(propertyId, out value))
                {
                    return true;
                }
                if (Origin != null)
                {
                    return Origin.TryRead(propertyId, out value);
                }
                return false;
            }
        }

        private object Read(ushort propertyId)
        {
            if (!TryRead(propertyId, out object value))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "Parameter '{0}' has no property {1}.", Id, propertyId), nameof(propertyId));
            }
            return value;
        }

        private object Coerce(ushort propertyId, object value)
        {
            switch (propertyId)
            {
                case ValuePropertyId:
                    return ConvertTo(value, ValueType);
                case LabelPropertyId:
                case UnitPropertyId:
                case ValidationErrorPropertyId:
                    return value is string text ? new ResourceToken(text) : value;
                case InsecurePropertyId:
                    return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case ErrorInfoPropertyId:
                    return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        /// <summary>Converts a value to <paramref name="type"/> (numbers by Convert.ChangeType, text by parsing).</summary>
        protected static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is string text && type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (value is EnumerationEntry entry)
            {
                value = entry.Value;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static T ConvertResult<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)(value is IFormattable formattable
                    ? formattable.ToString(null, CultureInfo.InvariantCulture)
                    : value?.ToString());
            }
            if (value == null)
            {
                return default(T);
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>Checks the value against the parameter's limits; null if it is valid.</summary>
        protected virtual ResourceToken CheckLimits(object value) => null;

        #endregion

        #region IParameter

        /// <inheritdoc />
        public string Id { get; }

        /// <summary>The CLR type of the value.</summary>
        public Type ValueType { get; }

        /// <summary>The value given when the parameter was added.</summary>
        public object DefaultValue { get; }

        /// <inheritdoc />
        public bool IsDirty
        {
            get
            {
                lock (SyncRoot)
                {
                    return Origin != null
                        && _properties.TryGetValue(ValuePropertyId, out object value)
                        && !Equals(value, Origin.GetValue());
                }
            }
        }

        /// <inheritdoc />
        public bool HasProperty(ushort propertyId) => TryRead(propertyId, out _);

        /// <inheritdoc />
        public T GetProperty<T>(ushort propertyId) => ConvertResult<T>(Read(propertyId));

        /// <inheritdoc />
        public T TryGetValue<T>(ushort propertyId, T defaultValue)
        {
            if (!TryRead(propertyId, out object value))
            {
                return defaultValue;
            }
            try
            {
                return value == null && typeof(T).IsValueType ? defaultValue : ConvertResult<T>(value);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        /// <inheritdoc />
        public Type GetPropertyType(ushort propertyId)
        {
            switch (propertyId)
            {
                case ValuePropertyId:
                    return ValueType;
                case LabelPropertyId:
                case UnitPropertyId:
                case ValidationErrorPropertyId:
                    return typeof(ResourceToken);
                case InsecurePropertyId:
                    return typeof(bool);
                case ErrorInfoPropertyId:
                    return typeof(string);
                default:
                    return TryRead(propertyId, out object value) ? value?.GetType() ?? typeof(object) : null;
            }
        }

        /// <inheritdoc />
        public void SetProperty<T>(ushort propertyId, T value)
        {
            object newValue = Coerce(propertyId, value);
            object oldValue;
            lock (SyncRoot)
            {
                bool existed = TryRead(propertyId, out oldValue);
                if (existed && Equals(oldValue, newValue))
                {
                    return;
                }
                _properties[propertyId] = newValue;
                if (propertyId == ValuePropertyId)
                {
                    ResourceToken limitError = CheckLimits(newValue);
                    IsValid = limitError == null;
                    _properties[ValidationErrorPropertyId] = limitError;
                }
            }
            Container?.OnPropertyChanged(this, propertyId, oldValue, newValue);
        }

        #endregion

        #region Typed properties

        /// <summary>The label (property 2).</summary>
        public ResourceToken Label
        {
            get => GetProperty<ResourceToken>(LabelPropertyId);
            set => SetProperty(LabelPropertyId, value);
        }

        /// <summary>The unit (property 3).</summary>
        public ResourceToken Unit
        {
            get => GetProperty<ResourceToken>(UnitPropertyId);
            set => SetProperty(UnitPropertyId, value);
        }

        /// <summary>True if the value could not be confirmed by the device (property 6).</summary>
        public bool IsInsecure
        {
            get => GetProperty<bool>(InsecurePropertyId);
            set => SetProperty(InsecurePropertyId, value);
        }

        /// <summary>The validation error (property 13), null when valid.</summary>
        public ResourceToken ValidationError
        {
            get => GetProperty<ResourceToken>(ValidationErrorPropertyId);
            set => SetProperty(ValidationErrorPropertyId, value);
        }

        /// <summary>The error text of the last device access (property 14), null when none.</summary>
        public string ErrorInfo
        {
            get => GetProperty<string>(ErrorInfoPropertyId);
            set => SetProperty(ErrorInfoPropertyId, value);
        }

        /// <summary>True if the value passed validation.</summary>
        public bool IsValid { get; set; }

        /// <summary>True if the user may edit the parameter.</summary>
        public bool IsEditable { get; set; }

        /// <summary>True if the parameter is shown.</summary>
        public bool Visible { get; set; }

        /// <summary>True if the value is read from the device.</summary>
        public bool IsReadable { get; set; } = true;

        /// <summary>True if the value is written to the device.</summary>
        public bool IsWritable { get; set; } = true;

        /// <summary>True if the parameter takes part in reports and persistence.</summary>
        public bool IsPersistent { get; set; } = true;

        /// <summary>True if the value changes by itself and is read cyclically.</summary>
        public bool IsDynamic { get; set; }

        /// <summary>The group the parameter belongs to.</summary>
        public ParameterGroup Group { get; set; }

        #endregion

        #region IValueProperties

        /// <inheritdoc />
        public object GetValue() => Read(ValuePropertyId);

        /// <inheritdoc />
        public void SetValue(object value) => SetProperty(ValuePropertyId, value);

        #endregion

        /// <inheritdoc />
        public override string ToString() => Id + " = " + Convert.ToString(GetValue(), CultureInfo.InvariantCulture);
    }

    /// <summary>A parameter with a value of type <typeparamref name="T"/>.</summary>
    public abstract class ParameterBase<T> : ParameterBase
    {
        /// <summary>Creates the parameter.</summary>
        protected ParameterBase(string id, ResourceToken label, T defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit, typeof(T))
        {
        }

        /// <summary>The value (property 17).</summary>
        public T Value
        {
            get => GetProperty<T>(ValuePropertyId);
            set => SetProperty(ValuePropertyId, value);
        }
    }

    /// <summary>A numeric parameter with limits and display precision.</summary>
    public abstract class NumericParameter<T> : ParameterBase<T> where T : struct, IComparable<T>
    {
        /// <summary>Creates the parameter with the full range of <typeparamref name="T"/>.</summary>
        protected NumericParameter(string id, ResourceToken label, T defaultValue, ResourceToken unit, T minimum, T maximum)
            : base(id, label, defaultValue, unit)
        {
            MinimumValue = minimum;
            MaximumValue = maximum;
        }

        /// <summary>The smallest valid value.</summary>
        public T MinimumValue { get; set; }

        /// <summary>The largest valid value.</summary>
        public T MaximumValue { get; set; }

        /// <summary>Number of decimals shown.</summary>
        public int Precision { get; set; }

        /// <inheritdoc />
        protected override ResourceToken CheckLimits(object value)
        {
            T typed = (T)value;
            return typed.CompareTo(MinimumValue) < 0 || typed.CompareTo(MaximumValue) > 0
                ? new ResourceToken(string.Format(CultureInfo.InvariantCulture, "Value out of range [{0}; {1}]", MinimumValue, MaximumValue))
                : null;
        }
    }

    /// <summary>A text parameter with length limits.</summary>
    public abstract class StringParameter : ParameterBase<string>
    {
        /// <summary>Creates the parameter.</summary>
        protected StringParameter(string id, ResourceToken label, string defaultValue, ResourceToken unit)
            : base(id, label, defaultValue, unit)
        {
        }

        /// <summary>The shortest valid length.</summary>
        public int MinimumLength { get; set; }

        /// <summary>The longest valid length.</summary>
        public int MaximumLength { get; set; } = int.MaxValue;

        /// <inheritdoc />
        protected override ResourceToken CheckLimits(object value)
        {
            int length = ((string)value)?.Length ?? 0;
            return length < MinimumLength || length > MaximumLength
                ? new ResourceToken(string.Format(CultureInfo.InvariantCulture, "Length out of range [{0}; {1}]", MinimumLength, MaximumLength))
                : null;
        }
    }

    /// <summary>A parameter whose value is one of a list of entries.</summary>
    public abstract class EnumerationParameter : ParameterBase<int>, EnumerationTypeParameter
    {
        private readonly List<EnumerationEntry> _entries;

        /// <summary>Creates the parameter.</summary>
        protected EnumerationParameter(string id, ResourceToken label, IList<EnumerationEntry> entries, EnumerationEntry defaultEntry, ResourceToken unit)
            : base(id, label, defaultEntry?.Value ?? 0, unit)
        {
            _entries = new List<EnumerationEntry>(entries ?? new EnumerationEntry[0]);
        }

        /// <inheritdoc />
        public System.Collections.IEnumerable Entries => _entries;

        /// <summary>The entry of the current value, or null if no entry has it.</summary>
        public EnumerationEntry SelectedEntry
        {
            get
            {
                int value = Value;
                return _entries.Find(e => e.Value == value);
            }
            set => Value = value?.Value ?? 0;
        }

        /// <inheritdoc />
        protected override ResourceToken CheckLimits(object value)
        {
            int typed = (int)value;
            return _entries.Count == 0 || _entries.Exists(e => e.Value == typed)
                ? null
                : new ResourceToken(string.Format(CultureInfo.InvariantCulture, "No entry with value {0}", typed));
        }
    }
}
