/*
 * Drives an online calibration page. It builds a fixed set of parameter controls, exposes each one
 * as a property, and wires commands that each write one Modbus coil. Most of those commands then
 * re-read the controls from the device so that the status and coefficients show the result. While
 * the page is loaded, a one-shot timer re-reads the controls that are refreshing. The timer is
 * rearmed only after each read's responses have been handled, so reads never overlap. On first
 * load with a known device revision, the page decides once which of two parameter groups is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.PemSpecific.Dtm;
using Brasatra.PemSpecific.Dtm.Mappings;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Communication.Modbus;
using Fdt.Dtm;
using SydaRio.DtmManager;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.ParameterExposure;
using System.Threading;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages
{
    public class CalibrationViewModel : PageViewModel
    {
        /// <summary>
        /// Created without a due time, so it stays idle until Change arms it. It is also the lock
        /// object that guards _pageLoaded between the UI thread and response handling.
        /// </summary>
        private readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Delay in milliseconds before each cyclic read. The period is always Timeout.Infinite, so
        /// each arming fires exactly once.
        /// </summary>
        private int _timerTick = 1000;
        /// <summary>
        /// Set to true only once a real revision has chosen a parameter group. Until then, every
        /// page load retries the choice.
        /// </summary>
        bool isParamVersionDone = false;
        /// <summary>
        /// Read under the timer lock in CyclicReadMessageHandler to decide whether to rearm.
        /// Clearing it is what stops the cyclic reads.
        /// </summary>
        private bool _pageLoaded;
        private Visibility _visibilityParamsG1;
        private Visibility _visibilityParamsG2;
        /// <summary>
        /// Backing value for CalibrationElectroEnabled. It holds the inverse of the
        /// CalibrationInProgress checkbox and stays false until that checkbox first changes.
        /// </summary>
        private bool _calibrationElectroEnabled;

        public CalibrationViewModel()
        {
            // The single-argument Timer constructor leaves the timer disabled. Nothing is read
            // cyclically before PageControlLoaded arms it.
            _cyclicReadTimer = new Timer(CyclicTimerTick);
            _pageLoaded = false;
        }

        /// <summary>
        /// Sets up every command and the in-progress subscription. The subscription at the end
        /// reads CalibrationInProgress from ControlData, so that control must already exist when
        /// this runs.
        /// </summary>
        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();

            // Each command writes true to one coil. The same number selects the function name
            // through CalibrationFunctions in SendSingleCoil. Every command except this one and
            // BackToMenuCommand follows the write with a device re-read.
            StartElectroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1020);
            });

            EndElectroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1021);
                RefreshControlData(DataSource.Device);
            });

            SaveElectroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1022);
                RefreshControlData(DataSource.Device);
            });

            DeleteElectroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1023);
                RefreshControlData(DataSource.Device);
            });

            // Uses the same coil as EndZeroCalibCommand. Both therefore resolve to the same
            // function name and the same log setting, but this one does not re-read afterwards.
            BackToMenuCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1025);
            });

            StartZeroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1024);
                RefreshControlData(DataSource.Device);
            });

            EndZeroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1025);
                RefreshControlData(DataSource.Device);
            });

            SaveZeroCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1026);
                RefreshControlData(DataSource.Device);
            });


            Start4mACalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1028);
                RefreshControlData(DataSource.Device);
            });

            End4mACalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1029);
                RefreshControlData(DataSource.Device);
            });

            Start20mACalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1030);
                RefreshControlData(DataSource.Device);
            });

            End20mACalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1031);
                RefreshControlData(DataSource.Device);
            });

            Start4mAMeasureCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1032);
                RefreshControlData(DataSource.Device);
            });

            End4mAMeasureCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1033);
                RefreshControlData(DataSource.Device);
            });

            Start20mAMeasureCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1034);
                RefreshControlData(DataSource.Device);
            });

            End20mAMeasureCalibCommand = new CommandHandler(() =>
            {
                this.SendSingleCoil(1035);
                RefreshControlData(DataSource.Device);
            });



            // Keeps CalibrationElectroEnabled in step with the device flag. It only reacts to
            // changes, so the first value comes from the first read that alters the checkbox.
            CalibrationInProgress.PropertyChanged += CalibrationInProgressChanged;
        }

        /// <summary>
        /// For example, a checkbox value of true sets CalibrationElectroEnabled to false, and false
        /// sets it to true.
        /// </summary>
        private void CalibrationInProgressChanged(object sender, PropertyChangedEventArgs e)
        {
            CalibrationElectroEnabled = !CalibrationInProgress.Value;
        }

        /// <summary>
        /// Runs on each load in this order: a full device read, arming the cyclic timer, the
        /// one-time revision check, then the BackToMenu coil write.
        /// </summary>
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData(DataSource.Device);

            // Setting the flag and arming under the same lock as CyclicReadMessageHandler keeps
            // the two consistent. The first cyclic read comes _timerTick milliseconds later.
            lock (_cyclicReadTimer)
            {
                _pageLoaded = true;
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
            AddAdditionalParams();
            // Executed on every load, so the device receives this coil write whenever the page is
            // shown.
            BackToMenuCommand.Execute(null);

        }

        /// <summary>
        /// Both groups are collapsed first. With a null revision or "v0.0", both stay collapsed and
        /// the flag stays false, so the next load tries again. This requires DtmUiViewModel to be
        /// an OnlineParameterUiViewModel, because the cast result is dereferenced directly.
        /// </summary>
        private void AddAdditionalParams()
        {
            if (false == isParamVersionDone)
            {
                VisibilityParamsG1 = Visibility.Collapsed;
                VisibilityParamsG2 = Visibility.Collapsed;
                var ver = (this.DtmUiViewModel as OnlineParameterUiViewModel).DeviceRevision;
                if (null != ver)
                {
                    if (ver.Revision != "v0.0")
                    {
                        // If IsLowerThan reports the revision below "v2.8.825", group one is
                        // shown; otherwise group two is.
                        if (ver.Revision.IsLowerThan("v2.8.825"))
                        {
                            VisibilityParamsG1 = Visibility.Visible;
                        }
                        else
                        {
                            VisibilityParamsG2 = Visibility.Visible;
                        }

                        isParamVersionDone = true;
                        // A second read after the visibility choice, so the group that just became
                        // visible gets device values.
                        RefreshControlData(DataSource.Device);
                    }

                }
            }
        }

        /// <summary>
        /// Does not stop the timer itself. A tick that is already armed still performs one read,
        /// but its handler sees the cleared flag and does not rearm.
        /// </summary>
        public override void PageControlUnloaded()
        {
            base.PageControlUnloaded();

            lock (_cyclicReadTimer)
            {
                _pageLoaded = false;
            }
        }

        /// <summary>
        /// Registers every control by parameter id. The TextBoxType decides whether a field is
        /// treated as an integer or a float, and the getters below find controls by these same ids.
        /// </summary>
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.CalibrationInProgressId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.CalibrationStatusId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientElectPeriodicId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientElectId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationZeroTimeId, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientAId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientPeriodicBId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientBId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientVId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientFlangeId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CalibrationCoefficientLoopPeriodicId, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CoefficientLoop4mAId, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CoefficientLoop20mAId, TextBoxType.Integer));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CoefficientMeasuredLoop4mAId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.CoefficientMeasuredLoop20mAId, TextBoxType.Float));

        }

        #region ViewModels

        public CheckBoxControlViewModel CalibrationInProgress
        {
            get
            {

                // Each getter looks the control up in ControlData on every access instead of
                // caching it.
                return GetControlById<CheckBoxControlViewModel>(ParameterIds.CalibrationInProgressId);
            }
        }
        public ComboBoxControlViewModel CalibrationStatus
        {
            get
            {
                return GetControlById<ComboBoxControlViewModel>(ParameterIds.CalibrationStatusId);
            }
        }
        public TextBoxControlViewModel CalibrationCoefficientElectPeriodic
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientElectPeriodicId);
            }
        }

        public TextBoxControlViewModel CalibrationCoefficientElect
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientElectId);
            }
        }

        public TextBoxControlViewModel CalibrationZeroTime
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationZeroTimeId);
            }
        }

        public TextBoxControlViewModel CalibrationCoefficientA
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientAId);
            }
        }


        public TextBoxControlViewModel CalibrationCoefficientPeriodicB
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientPeriodicBId);
            }
        }

        public TextBoxControlViewModel CalibrationCoefficientB
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientBId);
            }
        }


        public TextBoxControlViewModel CalibrationCoefficientV
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientVId);
            }
        }


        public TextBoxControlViewModel CalibrationCoefficientFlange
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientFlangeId);
            }
        }
        public TextBoxControlViewModel CalibrationCoefficientLoopPeriodic
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CalibrationCoefficientLoopPeriodicId);
            }
        }
        public TextBoxControlViewModel CoefficientLoop4mA
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CoefficientLoop4mAId);
            }
        }
        public TextBoxControlViewModel CoefficientLoop20mA
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CoefficientLoop20mAId);
            }
        }
        public TextBoxControlViewModel CoefficientMeasuredLoop4mA
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CoefficientMeasuredLoop4mAId);
            }
        }
        public TextBoxControlViewModel CoefficientMeasuredLoop20mA
        {
            get
            {
                return GetControlById<TextBoxControlViewModel>(ParameterIds.CoefficientMeasuredLoop20mAId);
            }
        }
        /// <summary>
        /// The two group visibilities are set only by AddAdditionalParams. SetProperty raises the
        /// change notification the view binds to.
        /// </summary>
        public Visibility VisibilityParamsG1
        {
            get { return _visibilityParamsG1; }
            set { SetProperty(ref _visibilityParamsG1, value, "VisibilityParamsG1"); }
        }
        public Visibility VisibilityParamsG2
        {
            get { return _visibilityParamsG2; }
            set { SetProperty(ref _visibilityParamsG2, value, "VisibilityParamsG2"); }
        }
        public bool CalibrationElectroEnabled
        {
            get { return _calibrationElectroEnabled; }
            set { SetProperty(ref _calibrationElectroEnabled, value, "CalibrationElectroEnabled"); }
        }
        #endregion

        #region Commands
        public CommandHandler StartElectroCalibCommand { get; set; }
        public CommandHandler EndElectroCalibCommand { get; set; }
        public CommandHandler SaveElectroCalibCommand { get; set; }

        public CommandHandler DeleteElectroCalibCommand { get; set; }

        public CommandHandler BackToMenuCommand { get; set; }

        public CommandHandler StartZeroCalibCommand { get; set; }
        public CommandHandler EndZeroCalibCommand { get; set; }
        public CommandHandler SaveZeroCalibCommand { get; set; }

        public CommandHandler Start4mACalibCommand { get; set; }
        public CommandHandler End4mACalibCommand { get; set; }
        public CommandHandler Start20mACalibCommand { get; set; }
        public CommandHandler End20mACalibCommand { get; set; }

        public CommandHandler Start4mAMeasureCalibCommand { get; set; }
        public CommandHandler End4mAMeasureCalibCommand { get; set; }
        public CommandHandler Start20mAMeasureCalibCommand { get; set; }
        public CommandHandler End20mAMeasureCalibCommand { get; set; }
        #endregion


        /// <summary>
        /// The address doubles as a CalibrationFunctions value, so it must be defined in that enum;
        /// otherwise GetName gives null and StartsWith throws. Functions whose names start with
        /// "EndZero" are sent with DisplayLog false. The write goes out as a one-item cancellable
        /// request list. Every caller relies on the default value of true.
        /// </summary>
        private void SendSingleCoil(ushort address, bool value = true)
        {
            var displayLog = true;
            string functionName = Enum.GetName(typeof(CalibrationFunctions), address);
            if (functionName.StartsWith("EndZero"))
            {
                displayLog = false;
            }

            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();

            requestList.Add(new ExecuteFunctionRequest(GetInvokeId(), functionName)
            {
                ModbusTransactionRequest = new ModbusWriteSingleCoilRequest(address, value),
                DisplayLog = displayLog
            });

            SendCancellableRequestMessages(requestList);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It reads only ParameterControlViewModel controls whose
        /// Refreshing is true. Exceptions are swallowed so they do not escape the timer callback.
        /// Rearming happens only in CyclicReadMessageHandler, not here.
        /// </summary>
        private void CyclicTimerTick(object state)
        {
            try
            {
                RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, model => model is ParameterControlViewModel && ((ParameterControlViewModel)model).Refreshing, CyclicReadMessageHandler);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Completion handler for the cyclic read. After the default handling, it rearms the timer
        /// only if the page is still loaded. The next read therefore starts _timerTick milliseconds
        /// after these responses, not at a fixed rate.
        /// </summary>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
            DefaultMessageHandler(responseMessages);

            lock (_cyclicReadTimer)
            {
                if (_pageLoaded)
                {
                    _cyclicReadTimer.Change(_timerTick, Timeout.Infinite); 
                }
            }
        }

        /// <summary>
        /// Each OfflineDataUpdateMessage in a batch triggers its own reread from DataSource.Device,
        /// so several in one batch mean several rereads.
        /// </summary>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            // Base handling runs first. The loop then adds a device re-read for each offline data
            // update. Other event types are left entirely to the base class.
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var message in eventMessages)
            {
                if (message is OfflineDataUpdateMessage)
                {
                    RefreshControlData(DataSource.Device);
                }
            }
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
            
               
            }
            catch (Exception ex)
            {
                LogException("ProcessMessages", ex);
            }

            // Every response is passed on unchanged to the base class for processing.
            base.ProcessMessage(dtmResponseMessage);
        }

    }
}
