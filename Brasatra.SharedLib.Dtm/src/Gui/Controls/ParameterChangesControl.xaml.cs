/*
 * Code-behind of the change log view; its only work is loading the XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// Shows a <see cref="ParameterChangesControlViewModel"/>.
    /// </summary>
    public partial class ParameterChangesControl : UserControl
    {
        public ParameterChangesControl()
        {
            InitializeComponent();
        }
    }
}
