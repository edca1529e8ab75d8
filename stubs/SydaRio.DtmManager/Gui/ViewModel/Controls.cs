// Stand-in for the DTM framework's control view models (SydaRio.DtmManager.Gui.ViewModel), written from their callers.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>How a control's value is kept in step with the DTM.</summary>
    public enum SynchronizationStrategy
    {
        /// <summary>A user change is sent to the page's working copy as one logical value.</summary>
        Logical
    }

    /// <summary>How a text box shows its value.</summary>
    public enum TextBoxType
    {
        /// <summary>A floating-point number.</summary>
        Float,
        /// <summary>A number with four decimal places.</summary>
        FourDecimalPlaces,
        /// <summary>A number with five significant digits.</summary>
        ValueFormat5,
        /// <summary>A number with one decimal place, without sign.</summary>
        ValueFormat1U,
        /// <summary>A whole number.</summary>
        Integer,
        /// <summary>A whole number without sign.</summary>
        UnsignedInteger,
        /// <summary>A whole number with two digits.</summary>
        TwoDigit,
        /// <summary>A hexadecimal number.</summary>
        Hexadecimal,
        /// <summary>A binary number.</summary>
        Binary,
        /// <summary>Text.</summary>
        String,
        /// <summary>A time.</summary>
        Time,
        /// <summary>A value the user cannot edit.</summary>
        ReadOnly
    }

    /// <summary>Base of the controls of a page.</summary>
    public abstract class ControlViewModel : ViewModelElement
    {
    }

    /// <summary>A control that shows one parameter of the page's working copy.</summary>
    public abstract class ParameterControlViewModel : ControlViewModel
    {
        private string _label;
        private ResourceToken _unit;
        private bool _visible = true;
        private bool _enabled = true;
        private bool _readOnly;
        private bool _modified;
        private ParameterState _state;

        /// <summary>The parameter id.</summary>
        public string Id { get; set; }

        /// <summary>True if the control is read cyclically from the device.</summary>
        public bool Refreshing { get; set; } = true;

        /// <summary>The label.</summary>
        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value);
        }

        /// <summary>The unit.</summary>
        public ResourceToken Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        /// <summary>True if the control is shown.</summary>
        public bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        /// <summary>True if the control is enabled.</summary>
        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>True if the user cannot edit the value.</summary>
        public bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }

        /// <summary>True if the working copy holds a change of the parameter.</summary>
        public bool Modified
        {
            get => _modified;
            set => SetProperty(ref _modified, value);
        }

        /// <summary>The state of the parameter.</summary>
        public ParameterState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        /// <summary>True while <see cref="Update"/> sets values read from the DTM (no user change).</summary>
        internal bool IsUpdating { get; set; }

        /// <summary>Returns the value to send to the working copy.</summary>
        public abstract ParameterUiInfo GetParameterValue();

        /// <summary>Shows the data the DTM sent for the parameter.</summary>
        public virtual void Update(ParameterUiInfo parameterUiInfo)
        {
            Visible = parameterUiInfo.Visible;
            ReadOnly = !parameterUiInfo.IsEditable;
            Modified = parameterUiInfo.IsDirty;
            State = parameterUiInfo.IsDirty ? ParameterState.Modified : ParameterState.Initial;
            if (parameterUiInfo.Unit != null)
            {
                Unit = parameterUiInfo.Unit;
            }
        }
    }

    /// <summary>A parameter control with a value of type <typeparamref name="T"/>.</summary>
    public abstract class TypedParameterControlViewModel<T> : ParameterControlViewModel
    {
        /// <summary>The name of the <see cref="Value"/> property in change notifications.</summary>
        public const string ValuePropertyName = "Value";

        private T _value;

        /// <summary>Creates the control.</summary>
        protected TypedParameterControlViewModel(SynchronizationStrategy synchronizationStrategy, IResourceProvider resourceProvider)
        {
            ResourceProvider = resourceProvider;
        }

        /// <summary>Translates the control's texts.</summary>
        public IResourceProvider ResourceProvider { get; }

        /// <summary>The value.</summary>
        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value, ValuePropertyName);
        }

        /// <inheritdoc />
        public override ParameterUiInfo GetParameterValue()
        {
            var info = new ParameterUiInfo { ParameterId = Id };
            info.SerializedValue.Serialize(Value);
            return info;
        }

        /// <summary>Sets <see cref="Value"/> as read from the DTM, without sending it back.</summary>
        protected void SetReadValue(T value)
        {
            IsUpdating = true;
            try
            {
                Value = value;
            }
            finally
            {
                IsUpdating = false;
            }
        }
    }

    /// <summary>A text box showing a parameter value as text.</summary>
    public class TextBoxControlViewModel : TypedParameterControlViewModel<string>
    {
        /// <summary>Creates a text box for parameter <paramref name="id"/>.</summary>
        public TextBoxControlViewModel(string id, TextBoxType type = TextBoxType.String)
            : base(SynchronizationStrategy.Logical, null)
        {
            Id = id;
            Type = type;
            ReadOnly = type == TextBoxType.ReadOnly;
        }

        /// <summary>How the value is shown.</summary>
        public TextBoxType Type { get; }

        /// <inheritdoc />
        public override void Update(ParameterUiInfo parameterUiInfo)
        {
            base.Update(parameterUiInfo);
            object value = parameterUiInfo.SerializedValue?.Deserialize();
            SetReadValue(Format(value));
        }

        private string Format(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            switch (Type)
            {
                case TextBoxType.FourDecimalPlaces:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("F4", CultureInfo.CurrentCulture);
                case TextBoxType.Hexadecimal:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString("X", CultureInfo.CurrentCulture);
                case TextBoxType.Binary:
                    return Convert.ToString(Convert.ToInt64(value, CultureInfo.InvariantCulture), 2);
                case TextBoxType.TwoDigit:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString("D2", CultureInfo.CurrentCulture);
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>An entry of a combo box.</summary>
    public class ComboBoxItemViewModel
    {
        /// <summary>The shown text.</summary>
        public string Caption { get; set; }

        /// <summary>The parameter value of the entry.</summary>
        public int Value { get; set; }

        /// <summary>Data of the caller.</summary>
        public object Tag { get; set; }

        /// <inheritdoc />
        public override string ToString() => Caption;
    }

    /// <summary>A combo box choosing an enumeration value.</summary>
    public class ComboBoxControlViewModel : TypedParameterControlViewModel<ComboBoxItemViewModel>
    {
        /// <summary>Creates a combo box for parameter <paramref name="id"/>.</summary>
        public ComboBoxControlViewModel(string id)
            : base(SynchronizationStrategy.Logical, null)
        {
            Id = id;
        }

        /// <summary>The entries.</summary>
        public ObservableCollection<ComboBoxItemViewModel> Items { get; } = new ObservableCollection<ComboBoxItemViewModel>();

        /// <inheritdoc />
        public override ParameterUiInfo GetParameterValue()
        {
            var info = new ParameterUiInfo { ParameterId = Id };
            info.SerializedValue.Serialize(Value?.Value);
            return info;
        }

        /// <inheritdoc />
        public override void Update(ParameterUiInfo parameterUiInfo)
        {
            base.Update(parameterUiInfo);
            int value = parameterUiInfo.SerializedValue?.Deserialize<int>() ?? 0;
            ComboBoxItemViewModel item = Items.FirstOrDefault(i => i.Value == value);
            if (item == null)
            {
                item = new ComboBoxItemViewModel { Value = value, Caption = value.ToString(CultureInfo.CurrentCulture) };
                Items.Add(item);
                OnPropertyChanged(nameof(Items));
            }
            SetReadValue(item);
        }
    }

    /// <summary>A check box showing a bool parameter, or one flag of a group.</summary>
    public class CheckBoxControlViewModel : TypedParameterControlViewModel<bool>
    {
        /// <summary>Creates a check box for parameter <paramref name="id"/>.</summary>
        public CheckBoxControlViewModel(string id)
            : base(SynchronizationStrategy.Logical, null)
        {
            Id = id;
        }

        /// <summary>Creates a check box of a group.</summary>
        public CheckBoxControlViewModel()
            : this(null)
        {
        }

        /// <summary>Sets the value as read, without a user change.</summary>
        public void UpdateValue(bool value) => SetReadValue(value);

        /// <inheritdoc />
        public override void Update(ParameterUiInfo parameterUiInfo)
        {
            base.Update(parameterUiInfo);
            SetReadValue(parameterUiInfo.SerializedValue?.Deserialize<bool>() ?? false);
        }
    }
}
