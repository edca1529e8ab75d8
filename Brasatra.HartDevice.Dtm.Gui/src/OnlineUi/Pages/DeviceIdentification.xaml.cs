/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup; it adds
 * no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Brasatra.HartDevice.Dtm.Shared;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for DeviceIdentification.xaml
    /// </summary>
    public partial class DeviceIdentification : UserControl
    {
        #region Others

        /// <summary>
        /// constructor
        /// </summary>
        public DeviceIdentification()
        {
            // Builds the XAML-defined content; without this call the control would render empty.
            this.InitializeComponent();
        }
        #endregion
    }
}
