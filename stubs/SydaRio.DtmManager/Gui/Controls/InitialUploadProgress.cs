// Stand-in for the DTM framework's initial upload progress view (SydaRio.DtmManager.Gui.Controls), written from its callers.
using System.Windows.Controls;
using SydaRio.DtmManager.Gui.ViewModel;

namespace SydaRio.DtmManager.Gui.Controls
{
    /// <summary>The view shown while the DTM uploads the device before a UI shows it.</summary>
    public class InitialUploadProgressView : UserControl
    {
        /// <summary>Creates the view: an indeterminate progress bar.</summary>
        public InitialUploadProgressView()
        {
            Content = new ProgressBar { IsIndeterminate = true, Height = 8 };
        }
    }

    /// <summary>The view model of <see cref="InitialUploadProgressView"/>.</summary>
    public class InitialUploadProgressViewModel : ViewModelElement
    {
    }
}
