namespace Brasatra.ModbusDevice.Dtm.Gui
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using SydaRio.DtmManager.Globalization;
	using SydaRio.DtmManager.DtmUiMessages;
	using SydaRio.DtmManager.Gui.ViewModel;

	/// <summary>
	/// <para>ViewModel for a list all CheckBoxes.</para>
	/// </summary>
	public partial class CheckBoxGroupControlViewModel : TypedParameterControlViewModel<CheckBoxControlViewModel>
	{
		#region Nested Types

		/// <summary>
		/// <para>Lists the property names of the <see cref="CheckBoxGroupControlViewModel"/>.</para>
		/// </summary>
		public static class PropertyNames
		{
			#region Static fields

			public const string Items = "Items";

			#endregion
		}

		#endregion

		#region Fields
		private Collection<CheckBoxControlViewModel> _items;
		private Type _flags;
		private SerializedValue _serializedValue;
		#endregion

		#region Constructors

		/// <param name="id">The unique identification of the item.</param>
		/// <param name="flags">Enum type.</param>
		public CheckBoxGroupControlViewModel(string id, Type flags)
			: this(id, Guid.NewGuid().ToString(), flags)
		{
			_flags = flags;
		}

		/// <param name="id">The unique identification of the item.</param>
		/// <param name="groupName">The group name.</param>
		/// <param name="flags">Enum type.</param>
		public CheckBoxGroupControlViewModel(string id, string groupName, Type flags)
			: this(id, groupName, null, flags)
		{
		}

		/// <param name="id">The unique identification of the item.</param>
		/// <param name="groupName">The group name.</param>
		/// <param name="resourceProvider">The resource provider for the control and its items.</param>
		/// <param name="flags">Enum type.</param>
		public CheckBoxGroupControlViewModel(string id, string groupName, IResourceProvider resourceProvider, Type flags)
			: base(SynchronizationStrategy.Logical, resourceProvider)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("The 'id' argument can't be null or empty.", "id");
			}

			if (string.IsNullOrEmpty(groupName))
			{
				throw new ArgumentException("The 'groupName' argument can't be null or empty.", "groupName");
			}
			_flags = flags;

			this.Id = id;
			this.GroupName = groupName;
		}

		#endregion
		private bool _handleItemEvents = true;

		#region Properties

		public Collection<CheckBoxControlViewModel> Items
		{
			get
			{
				return this._items;
			}
		}
		#endregion

		public string GroupName { get; set; }

#if false // The methods are built from CheckBoxGroupControlViewModel.Methods.cs (the same code).
		public override SydaRio.DtmManager.DtmUiMessages.ParameterUiInfo GetParameterValue()
		{
			ParameterUiInfo parameterUiInfo = new ParameterUiInfo();
			int rTemp = 0;
			foreach (var item in _items)
			{
				if (item.Value)
				{
					// Each checked item adds the bit named by its Id. For example, items with Ids
					// 0 and 3 checked give 1 + 8 = 9. Ids are distinct bit indexes, so no bit is
					// added twice.
					rTemp += 1 << Convert.ToInt16(item.Id);
				}
			}
			parameterUiInfo.SerializedValue.Serialize(rTemp);
			return parameterUiInfo;
		}

		public override void Update(ParameterUiInfo parameterUiInfo)
		{
			if (parameterUiInfo == null)
				return;

			base.Update(parameterUiInfo);
			int intVal = parameterUiInfo.SerializedValue.Deserialize<int>();
			this._serializedValue = parameterUiInfo.SerializedValue;
			List<CheckBoxControlViewModel> c = new List<CheckBoxControlViewModel>();
			// Only bits 0 to 15 are probed. An enum member becomes a checkbox only if its value is
			// exactly one of these single bits. Combined values and higher bits get no box.
			for (int i = 0; i < 16; i++)
			{
				var n = Enum.GetName(_flags, 1 << i);
				if (n == null)
					continue;
				CheckBoxControlViewModel bCTemp = new CheckBoxControlViewModel();
				bCTemp.Label = this.ResourceProvider.TranslateToken(new ResourceToken("", n));
				// The Id holds the bit index as text. GetParameterValue and the value loop below
				// parse it back with Convert.ToInt16.
				bCTemp.Id = i.ToString();
				c.Add(bCTemp);
			}
			// The list is rebuilt only when it differs, so unchanged items keep their event
			// subscriptions.
			if (!ViewModelElement.CompareLists(c, _items))
				SetItems(c);

			// Item events are muted while device values are pushed in, so loading is not reported
			// as a user change.
			_handleItemEvents = false;
			foreach (var item in _items)
			{
				// For example, with intVal 9 the item with Id 3 gets (9 >> 3) & 1 = 1 and is
				// checked.
				item.UpdateValue(Convert.ToBoolean((((intVal) >> Convert.ToInt16(item.Id)) & 1)));
			}
			_handleItemEvents = true;
		}
		public void SetItems(IList<CheckBoxControlViewModel> items)
		{
			// Unhook the old items first so replaced checkboxes stop raising group updates.
			this.DisconnectItemsEvents();

			if (items != null)
			{
				var collection = new Collection<CheckBoxControlViewModel>(new List<CheckBoxControlViewModel>(items));
				this.SetProperty(ref this._items, collection, PropertyNames.Items);
			}
			else
			{
				this.SetProperty(ref this._items, (Collection<CheckBoxControlViewModel>)null, PropertyNames.Items);
			}

			this.ConnectItemsEvents();
		}

		private void DisconnectItemsEvents()
		{
			if (this._items != null)
			{
				foreach (var item in this._items)
				{
					item.PropertyChanged -= HandleItemPropertyChanged;
				}
			}
		}

		private void ConnectItemsEvents()
		{
			if (this._items != null)
			{
				foreach (var item in this._items)
				{
					item.PropertyChanged += HandleItemPropertyChanged;
				}
			}
		}

		private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "Value")
			{
				if (_handleItemEvents)
					{
						// A user toggle sets Value to the checkbox that changed.
						this.Value = sender as CheckBoxControlViewModel;
					}
			}
		}
#endif
	}
}
