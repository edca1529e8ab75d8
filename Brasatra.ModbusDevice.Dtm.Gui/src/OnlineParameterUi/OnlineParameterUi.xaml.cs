/*
 * Hosts an online-parameter WPF control as a DTM user-interface function, registered under a fixed
 * function id and shown as an MDI window. The function class builds one view model when it is
 * constructed and passes the apply, close, help and custom-action callbacks straight to it. The
 * control is created once and handed to the view model. Its DataContext is set to the view model
 * only once the control has loaded. Closing first sends a close notification with the view model's
 * invoke id, then runs the view model's close operation and disposes it.
 */
using Fdt.Dtm;
using Fdt.Dtm.Ui;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Utils;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Deployment;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using System.Windows.Controls;
using Fdt;
using OxyPlot.Wpf;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi
{
    public partial class OnlineParameterUi : UserControl
    {
        public OnlineParameterUi()
        {
            new ColumnSeries();
            InitializeComponent();
        }
    }

    [DtmUserInterfaceFunction(Shared.Constants.OnlineParameterUiFunctionId)]
    [DtmUserInterfaceFunctionControl(UiControlType.MDI)]
    public class OnlineParameterUiFunction : UiFunctionBase
    {
        #region MEMBERS

        /// <summary>
        /// Created once in the constructor and kept for the whole life of this function, so every
        /// frame callback reaches the same view model.
        /// </summary>
        private readonly OnlineParameterUiViewModel _viewModel;
        private OnlineParameterUi _uiControl;

        #endregion

        #region CONSTRUCTORS


        public OnlineParameterUiFunction()
        {
            _viewModel = new OnlineParameterUiViewModel(this);
        }

        #endregion

        #region IMPLEMENTATION OF UiFunctionBase

        protected override object CreateControl()
        {
            // Reuses the cached control on later calls, so repeated CreateControl calls hand the
            // view model the same instance.
            var uiControl = _uiControl ?? (_uiControl = new OnlineParameterUi());
            _viewModel.UiControl = uiControl;
            return uiControl;
        }

        protected override UiOperationMode GetOperationMode()
        {
            // Online mode reports Online, so the frame treats the view as live; every other mode
            // reports Offline.
            return _viewModel.OperationMode == OperationMode.Online ? UiOperationMode.Online : UiOperationMode.Offline;
        }

        protected override void OnControlLoaded()
        {
            // The DataContext is a WPF property of the control, so it is assigned from the UI
            // thread.
            this.RunOnUiThread(context => { _uiControl.DataContext = _viewModel; }, "ControlLoaded");            
        }

        protected override void Initialize(ManualDtmOperation operation, ProgressCallback progress)
        {
            _viewModel.Initialize(UserInterfaceFunctionComponent);
            // Completes the operation right after the view model takes the component; nothing here
            // waits on further work.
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

        protected override void Close(ManualDtmOperation operation, ProgressCallback progress)
        {
            // Sent before PerformCloseOperation and Dispose, while the view model and its invoke
            // id are still usable.
            _viewModel.SendRequestMessages( new FdtList<DtmRequestMessage>
                                            {
                                                new NotifyCloseDtmRequest(_viewModel.InvokeId)
                                            });

            _viewModel.PerformCloseOperation(progress);
            _viewModel.Dispose();
            operation.SetCompleted();
        }       

        #endregion
    }

}
