/*
 * Shows the log of user parameter changes. On page load it creates the
 * ParameterChangesControlViewModel once, from the device model resource provider of either the
 * online or the offline UI view model, and then asks for the log records it does not yet hold.
 * ProcessMessage appends the records of each GetUserLogsResponse and hides the spinner shown while
 * the request is pending. An export command sends the changes to a CSV file that the user picks. A
 * one-shot timer is armed on load, with a loaded flag guarded by a lock on the timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.Gui.ViewModel;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using System.Windows;
using SydaRio.DtmManager.Globalization;
using Microsoft.Win32;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    public class UserChangesViewModel : PageViewModel
    {
        /// <summary>
        /// Built with only a callback, so it stays idle until Change arms it; it is also the lock
        /// object for _pageLoaded.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        private bool _pageLoaded;
        private Visibility _spinningWheelVisibility;
        private ParameterChangesControlViewModel _parameterChangesControlVM;
        /// <summary>
        /// Milliseconds before the one-shot tick: 10000 means 10 s after arming.
        /// </summary>
        private int _timerTick = 10000;

        public UserChangesViewModel()
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, -1);
            }

            // Created only once; later loads reuse it together with the records it has already
            // gathered.
            if (ParameterChangesControlVM == null)
            {
                if (this.DtmUiViewModel is OnlineParameterUiViewModel)
                {
                    var resourceProvider = ((OnlineParameterUiViewModel) DtmUiViewModel).DeviceModelResourceProvider;
                        
                    if (resourceProvider != null)
                    {
                        ParameterChangesControlVM = new ParameterChangesControlViewModel(this.DtmUiViewModel, resourceProvider);
                    }
                }
                else
                {
                    // Any UI view model that is not online must be an OfflineParameterUiViewModel
                    // for this cast to yield a value.
                    var resourceProvider = (this.DtmUiViewModel as OfflineUi.OfflineParameterUiViewModel).DeviceModelResourceProvider;

                    if (resourceProvider != null)
                    {
                        ParameterChangesControlVM = new ParameterChangesControlViewModel(this.DtmUiViewModel, resourceProvider);
                    }
                }
               
            }

            // With no resource provider the control stays null, and this load sends no log request
            // and shows no spinner.
            if (ParameterChangesControlVM != null)
            {
                SpinningWheelVisibility = Visibility.Visible;
                // CurrentNumberOfRecords is the count already held; with 25 logs in the collection
                // the request carries 25, and the records in the response are appended after them.
                this.SendRequestMessages(new FdtList<DtmRequestMessage>
                {
                    new GetUserLogsRequest(this.GetInvokeId()){CurrentNumberOfRecords = ParameterChangesControlVM.LogCollection.Count}
                });
            }

            // Created anew on every load.
            ExportCommand = new CommandHandler(ExportDataRequest);
        }

        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                // Only the flag is cleared; a tick already armed may still fire once.
                _pageLoaded = false;
            }
            
        }

        protected override void CreateControlData()
        {
        }

        public CommandHandler ExportCommand { get; set; }

        public ParameterChangesControlViewModel ParameterChangesControlVM
        {
            get => _parameterChangesControlVM;
            set => SetProperty(ref _parameterChangesControlVM, value, "ParameterChangesControlVM");
        }

        public Visibility SpinningWheelVisibility
        {
            get => _spinningWheelVisibility;
            set => SetProperty(ref _spinningWheelVisibility, value, "SpinningWheelVisibility");
        }

        #region Command Handlers

        private void ExportDataRequest()
        {
            var saveFileDialog = new SaveFileDialog();
            // The dialog offers only .csv files.
            saveFileDialog.Filter = "CSV files (*.csv)|*.csv";

            // ShowDialog returns a nullable bool; only true, a confirmed choice, sends the export.
            if (saveFileDialog.ShowDialog() == true)
            {
                var requestMessages = new FdtList<DtmRequestMessage>
                {
                    new ExportUserChangesRequest(this.GetInvokeId())
                    {
                        FileName = saveFileDialog.FileName,
                    }
                };

                // Sent as a cancellable request that carries the chosen file path.
                this.SendCancellableRequestMessages(requestMessages);
            }
        }

        #endregion

        #region Cyclic Read

        private void CyclicTimerTick(object state)
        {
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            this.DefaultMessageHandler(responseMessages);

            // Re-arms only while the page is loaded, under the lock shared with load and unload.
            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, -1);
                }
            }
        }
        private void HandleExecuteCommandResponse(ExecuteCommandResponse executeCommandResponse)
        {
        }

        
            #endregion

            #region Messages

            protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is GetUserLogsResponse)
                {
                    // New records are added in the order that the response lists them.
                    foreach (var newRecord in (dtmResponseMessage as GetUserLogsResponse).NewRecords)
                    {
                        ParameterChangesControlVM.AddParameterLog(newRecord);
                    }

                    // Hidden only after all records are added; if adding throws, the spinner stays
                    // visible and the exception is logged.
                    SpinningWheelVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                this.LogException("ProcessMessages", e);
            }

            // Base handling runs for every message, whether or not it was a log response.
            base.ProcessMessage(dtmResponseMessage);
        }

        #endregion
    }
}
