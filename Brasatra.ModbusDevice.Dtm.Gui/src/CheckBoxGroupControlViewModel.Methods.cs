using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using FDT.Datatypes.Modbus;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.ModbusDevice.Dtm.Gui
{
    /// <summary>
    /// One checkbox per named bit of the flags enum; each item's Id is its bit position as a
    /// decimal string.
    /// </summary>
    public partial class CheckBoxGroupControlViewModel : TypedParameterControlViewModel<CheckBoxControlViewModel>
    {
#if false // The fields, constructors and properties are built from CheckBoxGroupControlViewModel.cs (the same code).
        private Collection<CheckBoxControlViewModel> _items;
        private Type _flags;
        private SerializedValue _serializedValue;
        // Constructors.
        public CheckBoxGroupControlViewModel(string id, Type flags)
            : this(id, Guid.NewGuid().ToString(), flags)
        {
            _flags = flags;
        }

        public CheckBoxGroupControlViewModel(string id, string groupName, Type flags)
            : this(id, groupName, null, flags)
        {
        }

        /// <summary>
        /// id and groupName must be non-empty. flags is not checked here, but Update passes it to
        /// Enum.GetName.
        /// </summary>
        public CheckBoxGroupControlViewModel(string id, string groupName, IResourceProvider resourceProvider, Type flags)
            : base(SynchronizationStrategy.EventBased, resourceProvider)
        {
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("The 'id' argument can't be null or empty.", "id");
            }
            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentException("The 'groupName' argument can't be null or empty.", "groupName");
            }
            _flags = flags;
            Id = id;
            GroupName = groupName;
        }
        #region Public Properties
        public Collection<CheckBoxControlViewModel> Items
        {
            get
            {
                return _items;
            }
        }
        public string GroupName { get; set; }
        #endregion
#endif

        public override SydaRio.DtmManager.DtmUiMessages.ParameterUiInfo GetParameterValue()
        {
           ParameterUiInfo parameter = new ParameterUiInfo();
            int value = 0;
            // Sums 1 << Id for every checked item. For example, checked Ids 0 and 3 give 1 + 8 =
            // 9.
            foreach (var item in _items)
            {
                if (item.Value)
                    value += 1 << Convert.ToInt16(item.Id);
            }

            parameter.SerializedValue.Serialize(value);
            return parameter;
        }

#if false // Built from CheckBoxGroupControlViewModel.cs.
        private bool _handleItemEvents = true;
#endif
       public override void Update(ParameterUiInfo parameterUiInfo)
        {
            if (parameterUiInfo == null)
                return;

            base.Update(parameterUiInfo);
            int flags = parameterUiInfo.SerializedValue.Deserialize<int>();
            _serializedValue = parameterUiInfo.SerializedValue;
            var items = new List<CheckBoxControlViewModel>();
            // Only bits 0 to 15 are scanned. A bit with no enum member of exactly that value gets
            // no checkbox.
            for (int i = 0; i < 16; i++)
            {
                string name = Enum.GetName(_flags, 1 << i);
                if (name != null)
                {
                    var item = new CheckBoxControlViewModel();
                    item.Label = ResourceProvider.TranslateToken(new ResourceToken("", name));
                    item.Id = i.ToString();
                    items.Add(item);
                }
            }
            // Items are replaced only when the list differs, so an unchanged set of checkboxes is
            // not rebuilt and rebound.
            if (!ViewModelElement.CompareLists(items, _items))
            {
                SetItems(items);
            }
            // While device values are pushed into the checkboxes, their change events must not set
            // Value as if the user had clicked.
            _handleItemEvents = false;
            foreach (var flagItem in _items)
            {
                // Shift binds tighter than &. For example, flags 9 with Id "3" gives (9 >> 3) & 1
                // = 1, so the box is checked.
                flagItem.UpdateValue(Convert.ToBoolean(flags >> Convert.ToInt16(flagItem.Id) & 1));
            }
            _handleItemEvents = true;
        }

        public void SetItems(IList<CheckBoxControlViewModel> items)
        {
          // Old items are unsubscribed before replacement so they stop driving Value. The copy
          // keeps later changes to the caller's list out of Items.
          DisconnectItemsEvents();

          if (items != null)
          {
              var collection = new Collection<CheckBoxControlViewModel>(new List<CheckBoxControlViewModel>(items));
            SetProperty(ref _items, collection, PropertyNames.Items);
          }
          else
          {
            SetProperty(ref _items, null, PropertyNames.Items);
          }

          ConnectItemsEvents();
        }

        #region Private methods

        private void DisconnectItemsEvents()
        {
          if (_items != null)
          {
              foreach (var checkBoxControlViewModel in _items)
              {
                  checkBoxControlViewModel.PropertyChanged -= HandleItemPropertyChanged;
              }
          }
        }

        private void ConnectItemsEvents()
        {
          if (_items != null)
          {
              foreach (var checkBoxControlViewModel in _items)
              {
                  checkBoxControlViewModel.PropertyChanged += HandleItemPropertyChanged;
              }
          }
        }

        private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == ValuePropertyName && _handleItemEvents)
            {
                Value = sender as CheckBoxControlViewModel;
            }
        }

        #endregion
#if false // Built from CheckBoxGroupControlViewModel.cs (the same code).
        #region Property names
        public static class PropertyNames
        {
            public const string Items = "Items";
        }
        #endregion
#endif
    }
}
