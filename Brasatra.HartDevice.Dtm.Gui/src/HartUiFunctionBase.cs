using System.Windows.Controls;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Utils;

namespace Brasatra.HartDevice.Dtm.Gui
{
    /// <summary>
    /// Base of the HART user interface functions: one control, created once, whose data context
    /// is the function's view model; the frame's apply, close, help and custom actions go to the
    /// view model.
    /// </summary>
    /// <typeparam name="TViewModel">The view model of the function.</typeparam>
    public abstract class HartUiFunctionBase<TViewModel> : UiFunctionBase where TViewModel : DtmUiViewModel
    {
        #region Properties

        /// <summary>
        /// The view model, built by the derived class's constructor.
        /// </summary>
        protected TViewModel ViewModel { get; set; }

        /// <summary>
        /// The control, or null until the frame asked for it.
        /// </summary>
        protected UserControl UiControl { get; private set; }

        #endregion

        #region IMPLEMENTATION OF UiFunctionBase

        protected override object CreateControl()
        {
            if (UiControl == null)
            {
                UiControl = NewControl();
                OnControlCreated();
            }

            return UiControl;
        }

        protected override void OnControlLoaded()
        {
            // The data context is set on the UI thread, after CreateControl.
            this.RunOnUiThread(context => { UiControl.DataContext = ViewModel; }, "ControlLoaded");
        }

        protected override void HandleApply()
        {
            ViewModel.HandleApply();
        }

        protected override void HandleClose()
        {
            ViewModel.HandleClose();
        }

        protected override void HandleHelp()
        {
            ViewModel.HandleHelp();
        }

        protected override void HandleCustomAction(int actionId)
        {
            ViewModel.HandleCustomAction(actionId);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Creates the function's control.
        /// </summary>
        protected abstract UserControl NewControl();

        /// <summary>
        /// Called once, after the control has been created.
        /// </summary>
        protected virtual void OnControlCreated()
        {
        }

        #endregion
    }
}
