using System.Windows.Controls;
using Fdt;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Ui;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi
{
    /// <summary>
    /// Interaction logic for OnlineParameterUi.xaml
    /// </summary>
    public partial class OnlineParameterUi : UserControl
    {
        public OnlineParameterUi()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registers this class as user interface function 6, shown as an MDI child in the frame
    /// application.
    /// </summary>
    [DtmUserInterfaceFunction(6)]
    [DtmUserInterfaceFunctionControl(UiControlType.MDI)]
    public class OnlineParameterUiFunction : HartUiFunctionBase<OnlineParameterUiViewModel>
    {
        public OnlineParameterUiFunction()
        {
            ViewModel = new OnlineParameterUiViewModel(this);
        }

        protected override UserControl NewControl()
        {
            return new OnlineParameterUi();
        }

        protected override void OnControlCreated()
        {
            // Setting UiControl attaches a Loaded handler, so it is set once.
            ViewModel.UiControl = UiControl;
        }

        protected override UiOperationMode GetOperationMode()
        {
            // The view works on the device's data.
            return UiOperationMode.Online;
        }

        protected override void Initialize(ManualDtmOperation operation, ProgressCallback progress)
        {
            ViewModel.Initialize(UserInterfaceFunctionComponent);
            operation.SetCompleted();
        }

        protected override void Close(ManualDtmOperation operation, ProgressCallback progress)
        {
            // CloseGui tells the DTM, waits for its answer, closes and disposes the view model,
            // and completes the operation.
            ViewModel.CloseGui(operation, progress);
        }
    }
}
