// Stand-in for the DTM framework's view model base (SydaRio.DtmManager.Gui.ViewModel), written from its callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>Base of the view models: property change notification.</summary>
    public abstract class ViewModelElement : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets <paramref name="field"/> and raises <see cref="PropertyChanged"/> when the value changes.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>Raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>True if both lists hold check boxes with the same ids and labels in the same order.</summary>
        public static bool CompareLists(IList<CheckBoxControlViewModel> list, Collection<CheckBoxControlViewModel> collection)
        {
            if (list == null || collection == null)
            {
                return list == null && collection == null;
            }
            if (list.Count != collection.Count)
            {
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Id != collection[i].Id || list[i].Label != collection[i].Label)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
