/*
 * Backs the pulse and PWM output page. Besides the fixed controls, it builds a PWM mode list and
 * optional frequency and fill fields that depend on the device revision. When a
 * GetControlDataResponse arrives, AddAdditionalParams reads the revision, builds the mode entries,
 * adds the controls that revision supports and marks itself done. The PWM mode choice is held both
 * as the PwmOutputMode control value and as PwmModeSelectedIndex into PwmOutputModeItemsSource,
 * and two PropertyChanged handlers copy changes from each to the other. A culture change rebuilds
 * the translated list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter.Types;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages
{
    public class PulseOutputViewModel: PageViewModel
    {
        protected override void CreateControlData()
        {
            ControlData.Add(new CheckBoxControlViewModel(ParameterIds.PulseOutputEnabledId));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PulseOutputModeId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PulseWidthId, TextBoxType.Integer));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PulseOutputPolarityId));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.LiquidVolumePerPulseId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmMinFlowId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmMaxFlowId, TextBoxType.Float));
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PwmOutputPolarityId));
            // The PWM output mode control is registered here with the rest; its item list is built
            // separately by InitPwmOutputModes once the revision is known.
            ControlData.Add(new ComboBoxControlViewModel(ParameterIds.PwmOutputModeId));
        }

        protected override void CustomInitialize()
        {
            RefreshPageSummaryState();
            // The handlers are attached once; both of them check PwmOutputModeItemsSource, which
            // stays null until AddAdditionalParams has handled a known revision.
            PwmOutputMode.PropertyChanged += PwmOutputModePropertyChanged;
            PropertyChanged += PagePropertyChanged;
            DtmUiViewModel.CurrentCultureChanged += CurrentCultureChanged;
        }
        private void CurrentCultureChanged(object sender, EventArgs e)
        {
            // PwmModeEnumEnumerationEntry is null until a known revision has been read, so the
            // list is rebuilt only after it exists; rebuilding translates every caption for the
            // new culture.
            if (PwmOutputModeItemsSource != null)
            {
                InitPwmOutputModes();
            }
        }

        /// <summary>
        /// Set only after a revision other than null or v0.0 has been handled, so a page that first
        /// sees neither tries again on the next control data response.
        /// </summary>
        private bool isParamVersionDone = false;
        private void PagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Index i refers to the same entry in both PwmOutputModeItemsSource and
            // PwmModeEnumEnumerationEntry, because InitPwmOutputModes builds the list in array
            // order; the write is skipped when the control already holds that value, as it does
            // right after PwmOutputModePropertyChanged has set the index from it.
            if (e.PropertyName == "PwmModeSelectedIndex" && PwmModeSelectedIndex != -1 && PwmOutputModeItemsSource != null)
                if (PwmOutputMode.Value.Value != PwmModeEnumEnumerationEntry[PwmModeSelectedIndex].Value)
                    PwmOutputMode.Value = PwmOutputModeItemsSource[PwmModeSelectedIndex];
            
        }

        private void PwmOutputModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Items is watched as well as Value, so the index is recomputed when the control's
            // item list changes.
            if (e.PropertyName == "Value" || e.PropertyName == "Items")
            {
                // When no item matches, FirstOrDefault yields null and IndexOf returns -1, which
                // PagePropertyChanged ignores; for example, a control value of 2 with items
                // holding 0, 1, 2 in that order gives index 2.
                if (PwmOutputModeItemsSource != null && PwmOutputMode.Value != null)
                    PwmModeSelectedIndex = PwmOutputModeItemsSource.IndexOf(PwmOutputModeItemsSource.FirstOrDefault(i => i.Value == PwmOutputMode.Value.Value));
            }
        }

        private void AddAdditionalParams()
        {
            if (isParamVersionDone)
                return;

            // Both optional fields start hidden, so they stay hidden when the revision is missing,
            // is v0.0 or lacks the parameter.
            PwmFillVisibility = Visibility.Collapsed;
            PwmFrequencyVisibility = Visibility.Collapsed;

            // If DtmUiViewModel is not an OfflineParameterUiViewModel, the cast yields null and
            // this member access throws, which ProcessMessage catches and logs.
            var deviceRevision = (DtmUiViewModel as OfflineParameterUiViewModel).DeviceRevision;
            if (deviceRevision != null && deviceRevision.Revision != "v0.0")
            {
                PwmModeEnumEnumerationEntry = VersionDifferences.GetPwmOutputModes(deviceRevision);
                InitPwmOutputModes();
                if (VersionDifferences.IsParameterAvailable(deviceRevision, ParameterIds.PwmFrequencyId))
                {
                    // The control is added to ControlData before GetControlById, so the lookup
                    // finds it.
                    ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmFrequencyId, TextBoxType.Float));
                    PwmFrequency = GetControlById<TextBoxControlViewModel>(ParameterIds.PwmFrequencyId);
                    PwmFrequencyVisibility = Visibility.Visible;
                }

                if (VersionDifferences.IsParameterAvailable(deviceRevision, ParameterIds.PwmFillId))
                {
                    ControlData.Add(new TextBoxControlViewModel(ParameterIds.PwmFillId, TextBoxType.Integer));
                    PwmFill = GetControlById<TextBoxControlViewModel>(ParameterIds.PwmFillId);
                    PwmFillVisibility = Visibility.Visible;
                }

                // The flag is set after both checks, so later responses skip this block and do not
                // add the controls again; RefreshControlData then covers the controls just added.
                isParamVersionDone = true;
                RefreshControlData();
            }
        }
        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            RefreshControlData();
        }

        /// <summary>
        /// Enumeration entry dependent on device revision
        /// </summary>
        private EnumerationEntry[] PwmModeEnumEnumerationEntry;

        /// <summary>
        /// Builds a new collection instead of clearing the old one, so the property setter receives
        /// the whole new list; each item shows the translated caption, keeps the entry value for
        /// matching against the control, and keeps the untranslated caption as Tag.
        /// </summary>
        private void InitPwmOutputModes()
        {
            PwmOutputModeItemsSource = new ObservableCollection<ComboBoxItemViewModel>();
            foreach (var i in PwmModeEnumEnumerationEntry)
            {
                var caption = (DtmUiViewModel as OfflineParameterUiViewModel).DeviceModelResourceProvider.TranslateToken(i.Caption, DtmUiViewModel.CurrentCulture);
                PwmOutputModeItemsSource.Add(new ComboBoxItemViewModel()
                {
                    Caption = caption,
                    Value = i.Value,
                    Tag = i.Caption
                });
            }
        }

        public CheckBoxControlViewModel PulseOutputEnabled
        {
            get { return GetControlById<CheckBoxControlViewModel>(ParameterIds.PulseOutputEnabledId); }
        }
        public ComboBoxControlViewModel PulseOutputMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PulseOutputModeId); }
        }
        public TextBoxControlViewModel PulseWidth
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PulseWidthId); }
        }
        public ComboBoxControlViewModel PulseOutputPolarity
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PulseOutputPolarityId); }
        }
        public TextBoxControlViewModel LiquidVolumePerPulse
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.LiquidVolumePerPulseId); }
        }
        public TextBoxControlViewModel PwmMinFlow
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PwmMinFlowId); }
        }
        public TextBoxControlViewModel PwmMaxFlow
        {
            get { return GetControlById<TextBoxControlViewModel>(ParameterIds.PwmMaxFlowId); }
        }
        public ComboBoxControlViewModel PwmOutputPolarity
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PwmOutputPolarityId); }
        }

        private ComboBoxControlViewModel _pwmOutputMode;
        public ComboBoxControlViewModel PwmOutputMode
        {
            get { return GetControlById<ComboBoxControlViewModel>(ParameterIds.PwmOutputModeId); }
        }

        private ObservableCollection<ComboBoxItemViewModel> _pwmOutputModeItemsSource;
        public ObservableCollection<ComboBoxItemViewModel> PwmOutputModeItemsSource
        {
            get
            {
                return _pwmOutputModeItemsSource;
            }
            set
            {
                SetProperty(ref _pwmOutputModeItemsSource, value);
            }
        }

        /// <summary>
        /// -1 means no matching item; PagePropertyChanged acts only on other values.
        /// </summary>
        private int _pwmOutputModeIndex;
        public int PwmModeSelectedIndex
        {
            get
            {
                return _pwmOutputModeIndex;
            }
            set
            {
                SetProperty(ref _pwmOutputModeIndex, value);
            }
        }

        /// <summary>
        /// PwmFill and PwmFrequency are set only in AddAdditionalParams and remain null on
        /// revisions without them, with their visibility left Collapsed.
        /// </summary>
        private TextBoxControlViewModel _pwmFill;
        public TextBoxControlViewModel PwmFill
        {
            get { return _pwmFill; }
            set { SetProperty(ref _pwmFill, value); }
        }
        private Visibility _pwmFillVisibility;
        public Visibility PwmFillVisibility
        {
            get { return _pwmFillVisibility; }
            set { SetProperty(ref _pwmFillVisibility, value); }
        }

        private Visibility _pwmOutputModeVisibility;

        public Visibility PwmOutputModeVisibility
        {
            get { return _pwmOutputModeVisibility; }
            set { SetProperty(ref _pwmOutputModeVisibility, value); }
        }

        private TextBoxControlViewModel _pwmFrequency;
        public TextBoxControlViewModel PwmFrequency
        {
            get { return _pwmFrequency; }
            set { SetProperty(ref _pwmFrequency, value); }
        }
        private Visibility _pwmFrequencyVisibility;
        public Visibility PwmFrequencyVisibility
        {
            get { return _pwmFrequencyVisibility; }
            set { SetProperty(ref _pwmFrequencyVisibility, value); }
        }
        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            // Only control data responses trigger the revision-dependent setup, and it runs before
            // base.ProcessMessage handles the same message; an exception from the setup is logged,
            // and the base still receives the message.
            if (dtmResponseMessage is GetControlDataResponse)
            {
                try
                {
                    AddAdditionalParams();
                }
                catch (Exception e)
                {
                    LogException("ProcessMessages", e);
                }
            }
            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
