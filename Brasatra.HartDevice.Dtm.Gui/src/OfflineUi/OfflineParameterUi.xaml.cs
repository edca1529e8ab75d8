using System.Windows.Controls;
using Fdt;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Ui;

namespace Brasatra.HartDevice.Dtm.Gui.OfflineUi
{
    /// <summary>
    /// Interaction logic for OfflineParameterUi.xaml
    /// </summary>
    public partial class OfflineParameterUi : UserControl
    {
        public OfflineParameterUi()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Registers this class as user interface function 5, embedded in the frame application.
    /// </summary>
    [DtmUserInterfaceFunction(5)]
    [DtmUserInterfaceFunctionControl(UiControlType.Embedded)]
    public class OfflineParameterUiFunction : HartUiFunctionBase<OfflineParameterUiViewModel>
    {
        public OfflineParameterUiFunction()
        {
            ViewModel = new OfflineParameterUiViewModel(this);
        }

        protected override UserControl NewControl()
        {
            return new OfflineParameterUi();
        }

        protected override UiOperationMode GetOperationMode()
        {
            return UiOperationMode.Offline;
        }

        protected override void Initialize(ManualDtmOperation operation, ProgressCallback progress)
        {
            // The pages depend on the model name, so it is stored before Initialize builds them.
            ViewModel.SetProductName(UserInterfaceFunctionComponent.GetDtmTypeInfo().ProductName);
            ViewModel.Initialize(UserInterfaceFunctionComponent);
            operation.SetCompleted();
        }

        protected override void Close(ManualDtmOperation operation, ProgressCallback progress)
        {
            ViewModel.PerformCloseOperation(progress);
            ViewModel.Dispose();
            operation.SetCompleted();
        }
    }
}
