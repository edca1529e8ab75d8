using Brasatra.HartUniversal.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Overview page: the primary and secondary variables and the loop current (command 3), read
    /// from the device on load and about once per second while the page is loaded.
    /// </summary>
    public class DashboardViewModel : HartPageViewModel
    {
        public DashboardViewModel() : base(1000)
        {
        }

        /// <summary>
        /// True for a temperature transmitter (Mpt electronics).
        /// </summary>
        public bool IsMptDev { get; set; }

        public TextBoxControlViewModel PrimaryVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableId);

        public TextBoxControlViewModel SecondaryVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.SecondaryVariableId);

        public TextBoxControlViewModel PrimaryVariableLoopCurrent => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableLoopCurrentId);

        /// <summary>
        /// Must run on the UI thread: the dispatcher of the calling thread becomes the one of the
        /// alarm list.
        /// </summary>
        public override void PageControlLoaded()
        {
            (DtmUiViewModel as OnlineParameterUiViewModel).CurrentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            base.PageControlLoaded();
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrimaryVariableId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.SecondaryVariableId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrimaryVariableLoopCurrentId, TextBoxType.Float));
        }
    }
}
