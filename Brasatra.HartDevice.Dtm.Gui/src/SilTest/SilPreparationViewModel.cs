using System;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.SilTest
{
    /// <summary>
    /// The preparation of the SIL proof test (its first test): the read-me, and Done, which records
    /// the step as passed through UpdateSilTestStatusRequest, as the test popups record theirs,
    /// and closes the window.
    /// </summary>
    public class SilPreparationViewModel
    {
        #region Fields

        private readonly DtmUiViewModel _dtmUiViewModel;
        private readonly SingleSilTestViewModel _test;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the preparation of <paramref name="test"/>.
        /// </summary>
        /// <param name="dtmUiViewModel">The user interface that sends the request.</param>
        /// <param name="test">The preparation test of the page.</param>
        public SilPreparationViewModel(DtmUiViewModel dtmUiViewModel, SingleSilTestViewModel test)
        {
            _dtmUiViewModel = dtmUiViewModel;
            _test = test;
            ReadMe = dtmUiViewModel.TranslateToken(new ResourceToken(string.Empty, test.TestName + "_Description"));
            DoneText = dtmUiViewModel.TranslateToken(new ResourceToken(string.Empty, "Done"));
            DoneCommand = new CommandHandler(Done);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Closes the window that shows the preparation.
        /// </summary>
        public Action CloseAction { get; set; }

        public string ReadMe { get; }

        public string DoneText { get; }

        public CommandHandler DoneCommand { get; }

        #endregion

        #region Private methods

        private void Done()
        {
            _dtmUiViewModel.SendRequestMessages(new FdtList<DtmRequestMessage>
            {
                new UpdateSilTestStatusRequest(_dtmUiViewModel.InvokeId) { TestName = _test.TestName, TestStatus = true }
            });
            _test.TestStatus = true;
            _test.TestCompleted = true;
            _test.TestFailed = false;
            CloseAction?.Invoke();
        }

        #endregion
    }
}
