using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// A popup shown over a user interface (an entry of its popup content); its view model is
    /// its data context.
    /// </summary>
    public class PopupControl : UserControl
    {
        /// <summary>
        /// The view model of the popup.
        /// </summary>
        public object PopupViewModel
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Removes the popups of <paramref name="popupViewModel"/> from <paramref name="popupContent"/>.
        /// </summary>
        internal static void Close(ObservableCollection<UserControl> popupContent, object popupViewModel)
        {
            foreach (var popup in popupContent.OfType<PopupControl>().Where(p => p.PopupViewModel == popupViewModel).ToList())
            {
                popupContent.Remove(popup);
            }
        }
    }
}
