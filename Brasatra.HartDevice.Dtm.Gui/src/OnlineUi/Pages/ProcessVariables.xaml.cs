/*
 * Code-behind of the process variables view: its constructor only loads the XAML markup, with no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Interaction logic for ProcessVariables.xaml
    /// </summary>
    public partial class ProcessVariables : UserControl
    {
        public ProcessVariables()
        {
            InitializeComponent();
        }
    }
}
