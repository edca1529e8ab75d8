/*
 * Constructs the view whose controls are declared in the paired XAML markup.
 */
namespace Brasatra.HartDevice.Dtm.Gui.OfflineUi.Pages
{
  public partial class MptInputType
  {
    public MptInputType()
    {
      InitializeComponent();
    }
  }
}
