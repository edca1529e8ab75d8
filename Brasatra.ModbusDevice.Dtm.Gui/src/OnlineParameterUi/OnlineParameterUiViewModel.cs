/*
 * Builds and drives the online parameter view model of the Modbus device DTM. It fills the page
 * selector with the fixed pages, and adds device-specific and user pages once DeviceName is
 * reported. It applies stored preferences, language and theme to the hosted UiControl, and routes
 * device-model and revision responses into properties. A one-shot timer re-armed after every tick
 * refreshes chart data in the background while the chart page is not shown. Go-online and
 * go-offline events make every page reload its controls from the device or the cache.
 * CustomInitialize must run after the page view models are created, because it uses PageSelector
 * and ChartSelector.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Fdt;
using Fdt.Dtm;
using Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.Pages;
using Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi.PemPages;
using Brasatra.ModbusDevice.Dtm.Configuration;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Tools;
using SydaRio.DtmManager;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.Controls;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.DtmUiMessages;
using Brasatra.ModbusDevice.Dtm.Gui.Resources;

namespace Brasatra.ModbusDevice.Dtm.Gui.OnlineParameterUi
{
    public class OnlineParameterUiViewModel : DtmUiViewModel
    {
        /// <summary>
        /// The timer is created without a due time, so it stays idle until CustomInitialize arms
        /// it.
        /// </summary>
        public OnlineParameterUiViewModel(IUiFunctionState uiFunctionState)
            : base(uiFunctionState, OperationMode.Online)
        {
            _cyclicReadTimer = new Timer(CyclicTimerTick);
        }

        protected override void CreateResourceTranslators()
        {
            // The translator serves strings from the TextResources resource class and is
            // registered with the base view model through AddResourceTranslator.
            ResXResourceTranslator modbusTranslator = new ResXResourceTranslator("", typeof(TextResources));

            AddResourceTranslator(modbusTranslator);
        }

        /// <summary>
        /// The nodes are added to the selector in the order of the AddNode calls below.
        /// Device-specific and user pages are appended after them once DeviceName is known.
        /// </summary>
        protected override void CreatePageViewModels()
        {
            #region page views

            // Dashboard is the only page created as selected, so it is the one shown first.
            // DashboardSelector and ChartSelector are kept in fields because the timer tick
            // compares the selected page with the chart page.
            DashboardSelector = new PageSelectorItemViewModel(GuiT("Dashboard"), "Dashboard", typeof(Dashboard),
                                                    new DashboardViewModel(),
                                                    this)
                                    { IsSelected = true };
            ChartSelector = new PageSelectorItemViewModel(GuiT("Chart"), "ChartPage", typeof(ChartPage),
                                                    new ChartPageViewModel(),
                                                    this)
                                    { IsSelected = false };
            var processVariablesPage = new PageSelectorItemViewModel(GuiT("ProcessVariables"), "ProcessVariables", typeof(ProcessVariables),
                                                    new ProcessVariablesViewModel(),
                                                    this)
                                    { IsSelected = false };
            var basicSettingsPage = new PageSelectorItemViewModel(GuiT("BasicSettings"), "BasicSettings", typeof(BasicSettings),
                                                    new BasicSettingsViewModel(),
                                                    this)
                                    { IsSelected = false };
            var basicParametersPage = new PageSelectorItemViewModel(GuiT("BasicParameters"), "BasicParameters", typeof(BasicParameters),
                                                    new BasicParametersViewModel(),
                                                    this)
                                    { IsSelected = false };
            var advancedparametersPage = new PageSelectorItemViewModel(GuiT("AdvancedParameters"),"AdvancedParameters",typeof(AdvancedParameters),
                                                    new AdvancedParametersViewModel(),
                                                    this)
                                    { IsSelected = false };
            var dosage = new PageSelectorItemViewModel(GuiT("Dosage"), "Dosage", typeof(Dosage),
                                                    new DosageViewModel(),
                                                    this)
                                    { IsSelected = false };
            var functions = new PageSelectorItemViewModel(GuiT("Functions"), "Functions", typeof(Functions),
                                                    new FunctionsViewModel(),
                                                    this)
                                    { IsSelected = false };
            var archivePage = new PageSelectorItemViewModel(GuiT("Archive"), "Archive", typeof(Archive),
                                                    new ArchiveViewModel(),
                                                    this)
                                    { IsSelected = false };
            var diagnosticsPage = new PageSelectorItemViewModel(GuiT("Diagnostics"), "Diagnostics", typeof(Diagnostics),
                                                    new DiagnosticsViewModel(),
                                                    this)
                                    { IsSelected = false };
            // The calibration page is registered like the others but is hidden from the selector
            // by Visible = false.
            var calibrationPage = new PageSelectorItemViewModel(GuiT("Calibration"), "Calibration", typeof(Calibration),
                                                    new CalibrationViewModel(),
                                                    this)
                                    {
                                        IsSelected = false,
                                        Visible = false,
                                    };
            var deviceStatusPage = new PageSelectorItemViewModel(GuiT("DeviceStatus"), "DeviceStatus", typeof(DeviceStatus),
                                                    new DeviceStatusViewModel(),
                                                    this)
                                    { IsSelected = false };
            var deviceSpecStatusPage = new PageSelectorItemViewModel(GuiT("DeviceSpecStatus"), "DeviceSpecStatus", typeof(DeviceSpecStatus),
                                                    new DeviceSpecStatusViewModel(),
                                                    this)
                                    { IsSelected = false };

            PageSelectorViewModel.AddNode(DashboardSelector);
            PageSelectorViewModel.AddNode(ChartSelector);
            PageSelectorViewModel.AddNode(processVariablesPage);
            PageSelectorViewModel.AddNode(basicSettingsPage);
            PageSelectorViewModel.AddNode(basicParametersPage);
            PageSelectorViewModel.AddNode(advancedparametersPage);
            PageSelectorViewModel.AddNode(dosage);
            PageSelectorViewModel.AddNode(functions);
            PageSelectorViewModel.AddNode(archivePage);
            PageSelectorViewModel.AddNode(diagnosticsPage);
            PageSelectorViewModel.AddNode(calibrationPage);
            PageSelectorViewModel.AddNode(deviceStatusPage);
            PageSelectorViewModel.AddNode(deviceSpecStatusPage);
            #endregion
        }

        protected override void ConfigInitialUpload()
        {
            // The base class is told an initial upload is required, and a progress view with its
            // own view model is shown while it runs.
            InitialUploadNeeded();
            SetInitialUploadProgressView(typeof(InitialUploadProgressView),
                                                    new InitialUploadProgressViewModel());
        }
        private UserControl _uiControl = null;
        private IResourceProvider _deviceModelResourceProvider = null;
        private AlarmListViewerViewModel _alarmsViewerViewModel = null;
        /// <summary>
        /// Set in the UiControl Loaded handler. SavePreferences does nothing until it is true, so
        /// theme changes made before the control has loaded are not saved.
        /// </summary>
        private bool UserPreferencesInitialized;
        /// <summary>
        /// Handed to AlarmListViewerViewModel when DeviceModelResourceProvider changes. It has to
        /// be assigned before that response arrives.
        /// </summary>
        public Dispatcher CurrentDispatcher;

        protected override void InitializeFdtDataSource()
        {
            SetFdtDataSource(Fdt.Dtm.Ui.DataSource.Online);
        }
        protected override void CustomInitialize()
        {
            // Preferences are loaded first because Preferences.Layout is used below to pick the
            // selected theme.
            LoadPreferences();
            var languageSelection = new List<LanguageSelection>
                                        {
                                            new LanguageSelection(new CultureInfo("en")),
                                            new LanguageSelection(new CultureInfo("pl"))
                                        };
            LanguageSelections = new ReadOnlyCollection<LanguageSelection>(languageSelection);
            // The handler is subscribed before SelectedLanguage is assigned. At that point
            // ThemeCollections is still null, so UpdateTranslation skips its work if the
            // assignment raises the event.
            CurrentCultureChanged += UpdateTranslation;

            // A language matches on the exact culture or on its parent. For example, pl-PL has the
            // parent pl and picks Polish, while de-DE matches neither entry and falls back to the
            // first one, English.
            var currentLanguageSelection = languageSelection.FirstOrDefault(item => item.Culture.Equals(CurrentCulture) ||
                                                                        item.Culture.Equals(CurrentCulture.Parent));
            if (currentLanguageSelection != null)
            {
                SelectedLanguage = currentLanguageSelection;
            }
            else
            {
                SelectedLanguage = languageSelection[0];
            }

            ThemeCollections = new ObservableCollection<string>();
            foreach (var code in ThemeTokens)
            {
                ThemeCollections.Add(TranslateToken(code));
            }
            // The backing field is set directly, so OnSelectedThemeChanged does not run and
            // nothing is saved at startup. Layout indexes the two-entry theme list, so it must be
            // 0 or 1.
            _selectedTheme = ThemeCollections[Preferences.Layout];

            lock (_cyclicReadTimer)
            {
                // Arming the timer with an infinite period makes it fire once after 10 seconds.
                // CyclicTimerTick re-arms it when it ends, so ticks never overlap. Changes are
                // made under a lock on the timer itself.
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
            (PageSelector as PageSelectorViewModel).SelectedNodeChanged += OnlineParameterUiViewModel_SelectedNodeChanged;
            PreferencesCommand = new CommandHandler(OpenPreferences, true);
            PropertyChanged += HandleOnPropertyChanged;
        }

        /// <summary>
        /// Reacts to this view model's own property changes, so sender is this instance.
        /// </summary>
        void HandleOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var senderVM = (sender as OnlineParameterUiViewModel);

            // When a device name arrives, the pages are appended in this order: device-specific
            // pages, then the separator and user pages, and then the logo is looked up.
            if (e.PropertyName == "DeviceName")
            {
                senderVM.InsertSpecificPages();
                senderVM.InsertUserPages();
                SetDeviceLogo();
            }
            else if (e.PropertyName == "DeviceModelResourceProvider")
            {
                // The alarm viewer is rebuilt whenever the resource provider changes. It is given
                // the dispatcher stored in CurrentDispatcher.
                AlarmsViewerViewModel = new AlarmListViewerViewModel(this, CurrentDispatcher, DeviceModelResourceProvider);
            }
        }

        private void SetDeviceLogo()
        {
            // Slashes cannot appear in an image file name, so a device name such as X/Y is looked
            // up as X-Y.png in the Images folder of this assembly.
            string logo = DeviceName.Replace('/', '-');
            var uri = new Uri(string.Format("pack://application:,,,/" + "Brasatra.ModbusDevice.Dtm.Gui" + ";" +
                                    "component" + "/" + "Images/{0}.png", logo));
            var converter = new ImageSourceConverter();
            // DeviceLogo is changed only when the converter accepts the pack URI. Otherwise the
            // default path in _deviceLogo stays in place.
            if (converter.IsValid(uri))
            {
                DeviceLogo = string.Format("../Images/{0}.png", logo);
            }
        }

        private void InsertSpecificPages()
        {
            var requestMessages = new FdtList<DtmRequestMessage>();
            // The electronics type of the device name chooses the device-specific pages, as in the
            // offline editor. They follow the pages of CreatePageViewModels, and each is registered
            // through RegisterPageRequest. The LCD page is added only for names starting with "AP".
            if (DeviceCasing.GetDtmElectrnicType(DeviceName) == "Mpc3Modbus")
            {
                var mpcDashboardSelector = new PageSelectorItemViewModel(GuiT("Dashboard"), "MpcDashboard", typeof(MpcPages.Dashboard), new MpcPages.DashboardViewModel(), this) { IsSelected = false };
                var mpcChartSelector = new PageSelectorItemViewModel(GuiT("Chart"), "MpcChartPage", typeof(MpcPages.ChartPage), new MpcPages.ChartPageViewModel(), this) { IsSelected = false };
                var mpcProcessVariablesSelector = new PageSelectorItemViewModel(GuiT("ProcessVariables"), "MpcProcessVariables", typeof(MpcPages.ProcessVariables), new MpcPages.ProcessVariablesViewModel(), this) { IsSelected = false };
                var mpcParametersSelector = new PageSelectorItemViewModel(GuiT("Parameters"), "Parameters", typeof(MpcPages.Parameters), new MpcPages.ParametersViewModel(), this) { IsSelected = false };
                var mpcLimitsSelector = new PageSelectorItemViewModel(GuiT("Limits"), "Limits", typeof(MpcPages.Limits), new MpcPages.LimitsViewModel(), this) { IsSelected = false };
                var mpcModbusSelector = new PageSelectorItemViewModel(GuiT("Modbus"), "Modbus", typeof(MpcPages.Modbus), new MpcPages.ModbusViewModel(), this) { IsSelected = false };
                var mpcActionsSelector = new PageSelectorItemViewModel(GuiT("Actions"), "Actions", typeof(MpcPages.Actions), new MpcPages.ActionsViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(mpcDashboardSelector);
                PageSelectorViewModel.AddNode(mpcChartSelector);
                PageSelectorViewModel.AddNode(mpcProcessVariablesSelector);
                PageSelectorViewModel.AddNode(mpcParametersSelector);
                PageSelectorViewModel.AddNode(mpcLimitsSelector);
                PageSelectorViewModel.AddNode(mpcModbusSelector);
                PageSelectorViewModel.AddNode(mpcActionsSelector);

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcDashboardSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcChartSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcProcessVariablesSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcParametersSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcLimitsSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcModbusSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcActionsSelector.Id });

                if (DeviceName.StartsWith("AP"))
                {
                    var mpcLcdSelector = new PageSelectorItemViewModel(GuiT("Lcd"), "Lcd", typeof(MpcPages.Lcd), new MpcPages.LcdViewModel(), this) { IsSelected = false };
                    PageSelectorViewModel.AddNode(mpcLcdSelector);
                    requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = mpcLcdSelector.Id });
                }
            }
            // The request list is sent even when the device is not of the Mpc3Modbus type, in
            // which case it is empty.
            SendRequestMessages(requestMessages);
        }

        public void InsertUserPages()
        {
            // A menu line node has no page type or view model. It is expanded and works as a
            // separator between the device pages and the user pages.
            var line = new PageSelectorItemViewModel(GuiT("menuLine"), "MenuLine", this) { IsSelected = false, IsExpanded = true };
            var alarmList = new PageSelectorItemViewModel(GuiT("AlarmList"), "AlarmList", typeof(AlarmList),
                                                    new AlarmListViewModel(),
                                                    this)
            { IsSelected = false };
            var userChanges = new PageSelectorItemViewModel(GuiT("UserChanges"), "UserChanges", typeof(UserChanges),
                                                    new UserChangesViewModel(),
                                                    this)
            { IsSelected = false };
            PageSelectorViewModel.AddNode(line);
            PageSelectorViewModel.AddNode(alarmList);
            PageSelectorViewModel.AddNode(userChanges);

            // Only the two real pages are registered, because the separator node has no page to
            // register.
            var messages = new FdtList<DtmRequestMessage>();
            messages.Add(new RegisterPageRequest(InvokeId) { PageId = alarmList.Id });
            messages.Add(new RegisterPageRequest(InvokeId){ PageId = userChanges.Id });
            SendRequestMessages(messages);
        }

        private void LoadPreferences()
        {
            // Preferences are read only when the preferences file exists in the DTM temporary
            // path. Otherwise they keep their current values.
            if (File.Exists(Preferences.DtmsTempPath + @"\UserPreferences.xml"))
            {
                var loader = new XmlOperations();
                XmlOperations.UserPreferences values = loader.LoadPreferences();
                Preferences.SignificantPrecision = values.SignificantPrecision;
                Preferences.ValuePrecision = values.ValuePrecision;
                Preferences.SelectedPrecision = values.SelectedPrecision;
                Preferences.FontTextSize = values.FontTextSize;
                Preferences.FontValueSize = values.FontValueSize;
                Preferences.GaugePrecision = values.GaugePrecision;
                Preferences.Layout = values.Layout;
            }
        }

        /// <summary>
        /// Called from the UiControl setter. The work is deferred to the control's Loaded event,
        /// because the resources, theme and device requests are meant for a control that is ready.
        /// </summary>
        private void OnUiControlLoaded()
        {
            UiControl.Loaded += (sender, e) =>
                {
                    // The header font follows the text size only at 16 or more. A text size of 14
                    // leaves the header at its default, while 18 makes the header 18 too.
                    if (Preferences.FontTextSize >= 16.0)
                    {
                        UiControl.Resources["FontHeaderTextSize"] = Preferences.FontTextSize;
                    }
                    UiControl.Resources["FontTextSize"] = Preferences.FontTextSize;
                    UiControl.Resources["FontValueSize"] = Preferences.FontValueSize;
                    UiControl.Resources["GaugePrecision"] = Preferences.GaugePrecision;
                    UiControl.Resources["SelectedPrecisionResource"] = Preferences.SelectedPrecision;
                    // From here on, SavePreferences may send save requests.
                    UserPreferencesInitialized = true;
                    ResourceDictionary _modbusResourceDictionary = new ResourceDictionary();
                    _modbusResourceDictionary.Source = new Uri(@"pack://application:,,,/Brasatra.ModbusDevice.Dtm.Gui;component/Controls/ModbusControls.xaml", UriKind.RelativeOrAbsolute);
                    UiControl.Resources.MergedDictionaries.Add(_modbusResourceDictionary);
                    // A null URI is passed to ThemeSelector when no theme is selected.
                    Uri ThemeUri = null;

                    if (SelectedTheme != null)
                    {
                        // The selected display name is mapped back to its untranslated token
                        // through its index. Index 0 gives the Light theme file and index 1 gives
                        // the Dark one.
                        ThemeUri = new Uri(string.Format("pack://application:,,,/" + "Brasatra.SharedLib.Dtm" + ";" +
                                                         "component" + "/Gui/" + "Themes/{0}.xaml",
                                                         ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token, UriKind.RelativeOrAbsolute));
                    }
                    ThemeSelector.SetCurrentThemeDictionary(UiControl, ThemeUri);

                    // Both responses are consumed in ProcessMessages. They set
                    // DeviceModelResourceProvider, which in turn builds the alarm viewer, and
                    // DeviceRevision.
                    var messages = new FdtList<DtmRequestMessage>();
                    messages.Add(new InitDeviceModelResourceRequest(InvokeId));
                    messages.Add(new InitDeviceRevisionRequest(InvokeId));

                    SendRequestMessages(messages);
                };
        }

        private void OpenPreferences()
        {
            // The popup view model receives the UI control and the popup collection it is shown
            // in.
            var preferences
                = new PreferencesPopup()
                {
                    PopupViewModel = new PreferencesViewModel("Preferences", this,UiControl, OnlinePopupContent),
                };
            // Popups appear by being added to OnlinePopupContent, the collection the view binds
            // to.
            OnlinePopupContent.Add(preferences);
        }

        public DeviceRevision DeviceRevision { get; set; }

        public ObservableCollection<UserControl> OnlinePopupContent
        {
            get;
            set;
        } = new ObservableCollection<UserControl>();

        public UserControl UiControl
        {
            get
            {
                return _uiControl;
            }
            set
            {
                // The new control is stored before OnUiControlLoaded runs, because the Loaded
                // handler reads UiControl.
                SetProperty(ref _uiControl, value, nameof(UiControl));
                OnUiControlLoaded();
            }
        }

        public IResourceProvider DeviceModelResourceProvider
        {
            get
            {
                return _deviceModelResourceProvider;
            }
            set
            {
                SetProperty(ref _deviceModelResourceProvider, value, nameof(DeviceModelResourceProvider));
            }
        }

        public ReadOnlyCollection<LanguageSelection> LanguageSelections
        {
            get;
            private set;
        }

        private SydaRio.DtmManager.Gui.ViewModel.PageSelectorItemViewModel ChartSelector;
        private SydaRio.DtmManager.Gui.ViewModel.PageSelectorItemViewModel DashboardSelector;

        /// <summary>
        /// A typed view of the base PageSelector. It is null if PageSelector is of another type.
        /// </summary>
        public PageSelectorViewModel PageSelectorViewModel { get { return PageSelector as PageSelectorViewModel; } }

        public LanguageSelection SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                // Besides the view model culture, the default cultures are set for every thread
                // started in the application domain afterwards, so later worker threads format and
                // translate in the chosen language.
                SetProperty(ref _selectedLanguage, value, nameof(SelectedLanguage));
                SetCulture(_selectedLanguage.Culture);
                CultureInfo.DefaultThreadCurrentUICulture = _selectedLanguage.Culture;
                CultureInfo.DefaultThreadCurrentCulture = _selectedLanguage.Culture;
            }
        }



        private LanguageSelection _selectedLanguage;

        public string DeviceLogo
        {
            get
            {
                return _deviceLogo;
            }
            set
            {
                SetProperty(ref _deviceLogo, value, nameof(DeviceLogo));
            }
        }

        /// <summary>
        /// The order of these tokens fixes the meaning of an index in ThemeCollections and in
        /// Preferences.Layout: 0 is Light and 1 is Dark.
        /// </summary>
        private ResourceToken[] ThemeTokens = new ResourceToken[] 
            {
                new ResourceToken(string.Empty, "Light"),
                new ResourceToken(string.Empty, "Dark")
            };

        /// <summary>
        /// Holds the translated display names in the same order as ThemeTokens. UpdateTranslation
        /// rewrites them in place when the culture changes.
        /// </summary>
        public ObservableCollection<string> ThemeCollections
        {
            get; 
            set;
        }

        public string SelectedTheme
        {
            get
            {
                return _selectedTheme;
            }
            set
            {
                // Every assignment through the property, including the one in UpdateTranslation,
                // reapplies the theme and may save preferences.
                SetProperty(ref _selectedTheme, value, nameof(SelectedTheme));
                OnSelectedThemeChanged();
            }
        }

        /// <summary>
        /// When true, the timer refreshes the chart page and requests chart data in the background.
        /// When false, it requests empty chart data instead.
        /// </summary>
        public bool CyclicHistoricalReading
        {
            get
            {
                return _cyclicHistoricalReading;
            }
            set
            {
                SetProperty(ref _cyclicHistoricalReading, value, nameof(CyclicHistoricalReading));
            }
        }

        public AlarmListViewerViewModel AlarmsViewerViewModel
        {
            get
            {
                return _alarmsViewerViewModel;
            }
            set
            {
                SetProperty(ref _alarmsViewerViewModel, value, nameof(AlarmsViewerViewModel));
            }
        }

        public CommandHandler PreferencesCommand { get; set; }

        private void OnSelectedThemeChanged()
        {
            // The URI is built as in the Loaded handler, from the token at the index of the
            // selected name.
            Uri ThemeUri = null;

            if (SelectedTheme != null)
            {
                ThemeUri = new Uri(string.Format("pack://application:,,,/" + "Brasatra.SharedLib.Dtm" + ";" +
                                                                 "component" + "/Gui/" + "Themes/{0}.xaml",
                                                                 ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token, UriKind.RelativeOrAbsolute));
            }

            // Before a UI control exists there is nothing to style. The theme is then applied
            // later by the Loaded handler.
            if (UiControl != null)
            {
                // Dispatcher.CurrentDispatcher is the dispatcher of the calling thread, so the
                // action runs on the thread that changed the theme.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        ThemeSelector.SetCurrentThemeDictionary(UiControl, ThemeUri);
                        // The index is stored as the layout, so the next start selects the same
                        // theme through Preferences.Layout.
                        Preferences.Layout = ThemeCollections.IndexOf(SelectedTheme);
                        SavePreferences();
                    }));
            }
        }
        private string _selectedTheme;
        private string _deviceLogo = @"../Images/DeviceLogo.png";
        private bool _cyclicHistoricalReading;
        private bool _firstRefreshAfterInitial = true;

        readonly Timer _cyclicReadTimer;
        /// <summary>
        /// Delay between timer ticks in milliseconds: 1000 * 10 is 10 seconds.
        /// </summary>
        private int _timerTick = 1000 * 10;

        /// <summary>
        /// Timer callback, run on a thread-pool thread.
        /// </summary>
        private void CyclicTimerTick(object state)
        {
            try
            {
                // A selected node without a page view model counts as an empty page id, which
                // never equals the chart page id.
                var selectedPageId = (PageSelectorViewModel.SelectedNode.PageViewModel == null)?"":PageSelectorViewModel.SelectedNode.PageViewModel.PageId;
                // While the chart page is displayed, the background refresh is skipped. Only
                // parameter controls flagged as Refreshing are read from the device, as a
                // cancellable request.
                if (_cyclicHistoricalReading && selectedPageId != ChartSelector.PageViewModel.PageId)
                {
                    ChartSelector.PageViewModel.RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable,
                                                                (ControlViewModel model) =>
                                                                    (model is ParameterControlViewModel) &&
                                                                    ((ParameterControlViewModel) model).Refreshing,
                                                                CyclicReadMessageHandler);
                }

                //Load Chart Data when ChartControl is not Selected
                GetChartContorlData();
            }
            catch { }

            // The timer is re-armed after the try block, so the cycle continues even when a tick
            // throws.
            lock (_cyclicReadTimer)
            {
                _cyclicReadTimer.Change(_timerTick, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs only when the chart page is not selected. It asks for chart data when cyclic
        /// historical reading is on, and sends the empty chart data request otherwise.
        /// </summary>
        private void GetChartContorlData()
        {
            var selectedPageId = (PageSelectorViewModel.SelectedNode.PageViewModel == null)?"":PageSelectorViewModel.SelectedNode.PageViewModel.PageId;
            if (selectedPageId != ChartSelector.PageViewModel.PageId)
            {
                var requestMessages = new FdtList<DtmRequestMessage>();
                if (_cyclicHistoricalReading)
                {
                    requestMessages.Add(new GetChartDataRequest(InvokeId));
                }
                else
                {
                    requestMessages.Add(new SetEmptyChartDataRequest(InvokeId));
                }

                // Sent as cancellable, like the refresh in the timer tick.
                SendCancellableRequestMessages(requestMessages);
            }
        }

        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
        }
        /// <summary>
        /// A save request is sent only after the UI control has loaded and while a theme is
        /// selected, so theme changes made during startup do not produce a save.
        /// </summary>
        private void SavePreferences()
        {
            if (UserPreferencesInitialized && SelectedTheme != null)
            {
                var messages = new FdtList<DtmRequestMessage>();
                messages.Add(new SavePreferencesRequest(InvokeId));
                SendRequestMessages(messages);
            }
        }

        private void OnlineParameterUiViewModel_SelectedNodeChanged(object sender, EventArgs e)
        {
            // If the first page selection happens while the parameter summary is still in its
            // initial state, the flag is cleared. The next go-online event then refreshes all
            // pages from the device instead of being skipped.
            if (_firstRefreshAfterInitial && PageSelectorViewModel.ParameterSummaryState == ParameterState.Initial)
            {
                _firstRefreshAfterInitial = false;

            }
        }

        private void UpdateTranslation(object sender, EventArgs e)
        {
            if (ThemeCollections != null)
            {
                // The index is read before the names are replaced, because the old display name no
                // longer exists in the collection afterwards.
                var selectedIndex = ThemeCollections.IndexOf(SelectedTheme);
                for (int i = 0; i < ThemeTokens.Length; i++)
                {
                    ThemeCollections[i] = TranslateToken(ThemeTokens[i]);
                }
                // Reselecting the translated name at the same index keeps the chosen theme and
                // reapplies it. For example, with Light at index 0, entry 0 is replaced by its
                // translation and SelectedTheme is set to that new string.
                SelectedTheme = ThemeCollections[selectedIndex];
            }
        }
        /// <summary>
        /// Opens a wizard popup for the given parameter ids by adding it to OnlinePopupContent.
        /// </summary>
        public void AddPopup(string popupTitle, List<string> parameterIds)
        {
            var viewModel = new WizardPopupViewModel(popupTitle, parameterIds, this, OnlinePopupContent);
            var popup = new WizardPopup()
                {
                    PopupViewModel = viewModel,
                };

            OnlinePopupContent.Add(popup);
        }

        protected override void HandleInitializeUploadResponse(InitializeUploadResponse initializeUploadResponse)
        {
            base.HandleInitializeUploadResponse(initializeUploadResponse);
        }

        /// <summary>
        /// The two init responses are handled here and return without reaching the base class. Any
        /// other response, or an exception while handling these two, falls through to
        /// base.ProcessMessages.
        /// </summary>
        protected override void ProcessMessages(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is InitDeviceModelResourceResponse)
                {
                    DeviceModelResourceProvider =
                        (dtmResponseMessage as InitDeviceModelResourceResponse).ParameterResourceProvider;
                    return;
                }
                else if (dtmResponseMessage is InitDeviceRevisionResponse)
                {
                    DeviceRevision =
                        (dtmResponseMessage as InitDeviceRevisionResponse).DeviceRevision;
                    return;
                }
            }
            catch (Exception exception)
            {
                LogException("ProcessMessages", exception);
            }
            base.ProcessMessages(dtmResponseMessage);
        }

        /// <summary>
        /// The base class handles the events first, and then every event in the list is checked in
        /// turn.
        /// </summary>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);
            foreach (var message in eventMessages)
            {
                // After going offline or losing the connection, each page with a view model
                // reloads its controls from the cache.
                if (message is DtmGoOfflineEventData || message is ConnectionAbortedEventData )
                {
                    PageSelectorViewModel.Iterate((IPageSelectorNode node, object state) =>
                    {
                        if (node.PageViewModel != null)
                            node.PageViewModel.RefreshControlData(DataSource.Cache);
                    });
                }
                else if (message is DtmGoOnlineEventData || message is DtmGoConnectedOnlineEventData)
                {
                    // The first go-online event is skipped, and only clears the flag. Every later
                    // one makes all pages re-read their controls from the device.
                    if (_firstRefreshAfterInitial)
                    {
                        _firstRefreshAfterInitial = false;
                    }
                    else
                    {
                        PageSelectorViewModel.Iterate((IPageSelectorNode node, object state) =>
                        {
                            if (node.PageViewModel != null)
                                node.PageViewModel.RefreshControlData(DataSource.Device);
                        });
                    }

                }
            }
        }
    }
}
