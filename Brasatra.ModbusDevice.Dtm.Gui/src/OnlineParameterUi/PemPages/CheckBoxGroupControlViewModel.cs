/*
 * Builds a checkbox group with one unchecked, read-only entry for each name that
 * GetEnumNamesInheritance returns for the given type, keeping the names in that order. It also
 * fills Options with the two values false and true, then calls RefreshAllControls once the group
 * is complete.
 */
using System;
using System.Collections.ObjectModel;
using Brasatra.PemSpecific.Dtm.Flags;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class CheckBoxGroupControlViewModel : UnRefreshableControlViewModel
    {
        public CheckBoxGroupControlViewModel(string id, string header, Type transferObjType) : base(id, false)
        {
            Header = header;
            Checkboxes.Clear();
            Options.Clear();
            Options.Add(false);
            Options.Add(true);

            // If the type yields no names, the group stays empty.
            foreach (var name in transferObjType.GetEnumNamesInheritance())
            {
                CheckBoxList checkBoxList = new CheckBoxList()
                {
                    Description = name,
                    Value = false,
                    ReadReadOnly = true
                };
                Checkboxes.Add(checkBoxList);
            }
            RefreshAllControls();
        }

        private ObservableCollection<CheckBoxList> _checkboxes = new ObservableCollection<CheckBoxList>();

        public ObservableCollection<CheckBoxList> Checkboxes
        {
            get => _checkboxes;
            // SetProperty notifies bindings when the whole collection is replaced. Adding or
            // removing items is announced by the ObservableCollection itself.
            set => SetProperty(ref _checkboxes, value);
        }
    }


}
