/*
 * Code-behind for a XAML warning popup whose constructor just builds the content defined in
 * markup.
 */
namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    using System.Windows.Controls;

    public partial class WarningPopup
    {
        public WarningPopup()
        {
            InitializeComponent();
        }
    }
}
