/*
 * Hosts the offline parameter screen as an embedded DTM user-interface function and hands almost
 * every lifecycle callback to one view model built in the constructor. Initialize stores the
 * product name on the view model before initializing it, because the view model's page setup
 * branches on that name. CreateControl builds the control, and OnControlLoaded binds the view
 * model as its data context on the UI thread. Close runs the close steps, disposes the view model
 * and only then completes the operation.
 */
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Utils;
using Fdt.Deployment;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi
{
    [DtmUserInterfaceFunction(Shared.Constants.OfflineParameterUiFunctionId)]
    [DtmUserInterfaceFunctionControl(UiControlType.Embedded)]
    public class OfflineParameterUiFunction : UiFunctionBase
    {
        private readonly OfflineParameterUiViewModel _viewModel;
       
        private OfflineParameterUi _uiControl;

        public OfflineParameterUiFunction()
        {
            _viewModel = new OfflineParameterUiViewModel(this);
        }

        protected override object CreateControl()
        {
            // The control is built once and later calls return the same instance; assigning it to
            // the view model hooks the view model's Loaded handling onto it.
            if (_uiControl == null)
            {
                _uiControl = new OfflineParameterUi();
                _viewModel.UiControl = _uiControl;
            }
            return _uiControl;
        }

        protected override Fdt.Dtm.Ui.UiOperationMode GetOperationMode()
        {
            // Any view-model mode other than Offline is reported as Online.
            return _viewModel.OperationMode == OperationMode.Offline ? Fdt.Dtm.Ui.UiOperationMode.Offline : Fdt.Dtm.Ui.UiOperationMode.Online;
        }

        protected override void OnControlLoaded()
        {
            this.RunOnUiThread(context =>
            {
                _uiControl.DataContext = _viewModel;
            }, "ControlLoaded");
        }

        protected override void Initialize(ManualDtmOperation operation, Fdt.ProgressCallback progress)
        {
            Fdt.Dtm.TypeInfo dtmTypeInfo = UserInterfaceFunctionComponent.GetDtmTypeInfo();
            // The product name must be stored before the view model is initialized, since its page
            // setup reads the stored name.
            _viewModel.SetProductName(dtmTypeInfo.ProductName);
            _viewModel.Initialize(UserInterfaceFunctionComponent);

            operation.SetCompleted();
        }

        protected override void HandleApply()
        {
            _viewModel.HandleApply();
        }

        protected override void HandleClose()
        {
            _viewModel.HandleClose();
        }

        protected override void HandleHelp()
        {
            _viewModel.HandleHelp();
        }

        protected override void HandleCustomAction(int actionId)
        {
            _viewModel.HandleCustomAction(actionId);
        }

        protected override void Close(ManualDtmOperation operation, Fdt.ProgressCallback progress)
        {
            _viewModel.PerformCloseOperation(progress);
            // Disposal follows the close operation so the close steps still have a live view model
            // to work with.
            _viewModel.Dispose();
            operation.SetCompleted();
        }
    }
}
