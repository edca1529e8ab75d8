/*
 * Hosts the online view of a HART device: it builds a page tree, adds model-specific pages once
 * the device name is known, and keeps the chart and alarm data current with two one-shot timers
 * that re-arm themselves. Settings are read from a preferences file at startup and applied to the
 * UI control when it loads. Later theme changes are sent back with a SavePreferencesRequest.
 * Device responses arrive through ProcessMessages, which fills in the revision, passes alarms to
 * the alarm viewer and detects closing. CloseGui stops both timers, tells the other side it is
 * closing, then waits for that response before the close, dispose and completion steps.
 */
using Brasatra.SharedLib.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.ParameterExposure;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.Controls;
using SydaRio.DtmManager.DtmUiMessages;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Brasatra.SharedLib.Dtm.Tools;
using Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Configuration;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using ResoureceTranslator = Brasatra.HartDevice.Dtm.Shared.Resources.ResoureceTranslator;
using System.Collections;
using Brasatra.SharedLib.Dtm.DtmUiMessage;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi
{
    public class OnlineParameterUiViewModel : DtmUiViewModel
    {
        /// <summary>
        /// Delay in milliseconds before the next chart tick. It is also used to re-arm the alarms
        /// timer after every tick except the first.
        /// </summary>
        private readonly int _timerTick = 10000;
        /// <summary>
        /// Delay in milliseconds before the first alarms tick only; every later alarms tick re-arms
        /// with _timerTick.
        /// </summary>
        private readonly int _timerTickAlarms = 1000;

        private LanguageSelection _selectedLanguage;
        private string _selectedTheme;

        /// <summary>
        /// Set by ProcessMessages when a ClosingGuiResponse arrives; CloseGui polls it before
        /// running the final close steps.
        /// </summary>
        private bool isBlInformedAboutClosing = false;
        private readonly Timer _cyclicReadTimer;
        private readonly Timer _cyclicReadAlarmsTimer;
        /// <summary>
        /// Set by CloseGui under the chart timer lock. Both tick handlers check it under their own
        /// timer's lock so they never call Change on a timer that has been disposed.
        /// </summary>
        private bool _cyclicTimersDisposed;
        private bool _cyclicHistoricalReading;
        /// <summary>
        /// Starts true and is cleared either by the first online event, which then skips its device
        /// refresh, or by a page selection while the parameter summary is still Initial.
        /// </summary>
        private bool _firstRefreshAfterInitial = true;
        /// <summary>
        /// Set when the UI control has loaded; SavePreferences sends nothing until then.
        /// </summary>
        private bool UserPreferencesInitialized;
        private string _deviceLogo = @"../Images/DeviceLogo.png";
        private string _brandingName = "";
        private string _vendorLogo;
        private PageSelectorItemViewModel ChartSelector;
        private PageSelectorItemViewModel DashboardSelector;
        /// <summary>
        /// Set by InsertSpecificPages only when one of the proof-test pages is added, and handed to
        /// every wizard popup from AddPopup. Otherwise it stays null.
        /// </summary>
        private ISilViewModel _silViewModel = null;

        public ObservableCollection<UserControl> OnlinePopupContent { get; set; } = new ObservableCollection<UserControl>();
        public System.Windows.Threading.Dispatcher CurrentDispatcher;

        /// <summary>
        /// The timers are built without a due time, so neither fires until CustomInitialize calls
        /// Change on it.
        /// </summary>
        public OnlineParameterUiViewModel(IUiFunctionState uiFunctionState)
			: base(uiFunctionState, OperationMode.Manual)
		{
		    _cyclicReadTimer = new Timer(CyclicTimerTick);
            _cyclicReadAlarmsTimer = new Timer(CyclicAlarmsTimerTick);
        }

        /// <summary>
        /// Typed view of the base PageSelector; every AddNode, Iterate and SelectedNode call in
        /// this class goes through this cast.
        /// </summary>
        public PageSelectorViewModel PageSelectorViewModel
        {
            get { return (PageSelectorViewModel) base.PageSelector; }
        }

        protected override void CreateResourceTranslators()
		{
			var resXParameterTranslator = new ResXResourceTranslator(ResourceNameSpace, typeof(TextResources));
			base.AddResourceTranslator(resXParameterTranslator);
            DeviceModelResourceProvider = ResoureceTranslator.GetDeviceModelResourceProvider("");
        }

        /// <summary>
        /// Builds the fixed pages that every device gets, with Dashboard as the selected start
        /// page. Dashboard and Chart are kept in fields because InsertSpecificPages and the cyclic
        /// chart tick use them later.
        /// </summary>
        protected override void CreatePageViewModels()
        {
            DashboardSelector = new PageSelectorItemViewModel(GuiT("Dashboard"), "Dashboard", typeof(Dashboard), new DashboardViewModel(), this) { IsSelected = true };
            ChartSelector = new PageSelectorItemViewModel(GuiT("Chart"), "ChartPage", typeof(ChartPage), new ChartPageViewModel(), this) { IsSelected = false };
            PageSelectorItemViewModel processVariableSelector = new PageSelectorItemViewModel(GuiT("ProcessVariables"), "ProcessVariables", typeof(ProcessVariables), new ProcessVariablesViewModel(), this) { IsSelected = false };
            PageSelectorItemViewModel deviceIdentificationSelector = new PageSelectorItemViewModel(GuiT("DeviceIdentification"), "DeviceIdentification", typeof(DeviceIdentification), new DeviceIdentificationViewModel(), this) { IsSelected = false };            
            PageSelectorItemViewModel analogInputSelector = new PageSelectorItemViewModel(GuiT("AnalogInput"), "AnalogInput", typeof(AnalogInput), new AnalogInputViewModel(), this) { IsSelected = false };
            PageSelectorItemViewModel DeviceSpecStatus = new PageSelectorItemViewModel(GuiT("DeviceSpecStatus"), "DeviceSpecStatus", typeof(DeviceSpecStatus), new DeviceSpecStatusViewModel(), this) { IsSelected = false };
            PageSelectorItemViewModel Protection = new PageSelectorItemViewModel(GuiT("Protection"), "Protection", typeof(Protection), new ProtectionViewModel(), this) { IsSelected = false };
            

            PageSelectorViewModel.AddNode(DashboardSelector);
            PageSelectorViewModel.AddNode(ChartSelector);
            PageSelectorViewModel.AddNode(processVariableSelector);
            PageSelectorViewModel.AddNode(deviceIdentificationSelector);
            PageSelectorViewModel.AddNode(analogInputSelector);          
            PageSelectorViewModel.AddNode(DeviceSpecStatus);
            PageSelectorViewModel.AddNode(Protection);
        }
        
        /// <summary>
        /// Marks the initial upload as needed and names the view and view model that show its
        /// progress.
        /// </summary>
        protected override void ConfigInitialUpload()
        {
		    InitialUploadNeeded();
            SetInitialUploadProgressView(typeof(InitialUploadProgressView), new InitialUploadProgressViewModel());
        }

        protected override void InitializeFdtDataSource()
        {
			SetFdtDataSource(Fdt.Dtm.Ui.DataSource.Inline);
        }

        /// <summary>
        /// Order matters here: preferences are loaded before the theme is chosen by
        /// Preferences.Layout. UpdateTranslation is subscribed before ThemeCollections exists,
        /// which is why it checks for null.
        /// </summary>
        protected override void CustomInitialize()
        {
            // The branding name is the prefix for the vendor logo and the theme file names. It is
            // non-empty only when the namespace of the runtime type contains that text.
            _brandingName = (GetType().Namespace.Contains("CyraRel")) ? "CyraRel" : "";

            LoadPreferences();
            var setLanguages = new List<LanguageSelection>
            {
                new LanguageSelection(new CultureInfo("en")),
                new LanguageSelection(new CultureInfo("pl"))
            };

            LanguageSelections = new ReadOnlyCollection<LanguageSelection>(setLanguages);
            CurrentCultureChanged += UpdateTranslation;

            // Matches the current culture or its parent. For example, pl-PL matches the pl entry
            // through its parent, while de-DE matches neither and falls back to English at index
            // 0.
            var selectedLanguage = setLanguages.FirstOrDefault(item => item.Culture.Equals(CurrentCulture) || item.Culture.Equals(CurrentCulture.Parent));
            if (selectedLanguage != null)
            {
                // Assigned through the property so that its setter also calls SetCulture and sets
                // the thread default cultures.
                SelectedLanguage = selectedLanguage;
            }
            else
            {
                SelectedLanguage = setLanguages[0];
            }

            ThemeCollections = new ObservableCollection<string>();
            foreach (var entry in ThemeTokens)
            {
                // ThemeCollections keeps the same order as ThemeTokens. OnSelectedThemeChanged and
                // UpdateTranslation rely on this to map a displayed name back to its token by
                // index.
                ThemeCollections.Add(TranslateToken(entry));
            }

            // Layout is used directly as an index: 0 is the first theme, 1 the second. The field
            // is set rather than the property, so no theme is applied and nothing is saved at this
            // point; the theme is applied when the control loads.
            _selectedTheme = ThemeCollections[Preferences.Layout];

            lock (_cyclicReadTimer)
            {
                // A period of -1 makes each timer fire once. The tick handlers re-arm them after
                // their work, so ticks never overlap. The first chart tick comes after 10 s and
                // the first alarms tick after 1 s.
                _cyclicReadTimer.Change(_timerTick, -1);
            }

            lock (_cyclicReadAlarmsTimer)
            {
                _cyclicReadAlarmsTimer.Change(_timerTickAlarms, -1);
            }

            (PageSelector as PageSelectorViewModel).SelectedNodeChanged += OnlineParameterUiViewModel_SelectedNodeChanged;
            PreferencesCommand = new CommandHandler(OpenPreferences, true);
            PropertyChanged += HandleOnPropertyChanged;
            // CurrentDispatcher is passed as it stands at this point; nothing in this class
            // assigns it.
            AlarmsViewerViewModel = new AlarmListViewerViewModel(this, CurrentDispatcher, DeviceModelResourceProvider);
        }

        /// <summary>
        /// Runs on this object's own PropertyChanged. When DeviceName changes, device-specific
        /// pages are added before the user pages, so they come earlier in the tree; the logo is
        /// updated after that.
        /// </summary>
        private void HandleOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnlineParameterUiViewModel viewModel = sender as OnlineParameterUiViewModel;
            if (e.PropertyName == "DeviceName")
            {
                viewModel.InsertSpecificPages();
                viewModel.InsertUserPages();
                SetDeviceLogo();
            }
        }

        private void SetDeviceLogo()
        {
            // The device name becomes part of a file name, so slashes are replaced. For example, a
            // name of "X/2" looks for Images/X-2.png.
            string deviceName = DeviceName.Replace('/', '-');
            
            Uri uriCheck = new Uri(string.Format("pack://application:,,,/Brasatra.HartDevice.Dtm.Gui;component/Images/{0}.png", deviceName));
            ImageSourceConverter conv = new ImageSourceConverter();
            // Only if the converter accepts the pack URI are both logos switched. Otherwise
            // DeviceLogo keeps the generic image and VendorLogo keeps its previous value, which is
            // null at first.
            if (conv.IsValid(uriCheck))
            {
                DeviceLogo = string.Format(@"../Images/{0}.png", deviceName);
                // With an empty branding name this gives ../Images/CompanyLogo.png; with the
                // branding prefix it gives that prefix followed by CompanyLogo.png.
                VendorLogo = string.Format(@"../Images/{0}CompanyLogo.png", _brandingName);
            }
        }

        /// <summary>
        /// Adds pages according to the electronics type found for DeviceName, then registers every
        /// added page in one batch of RegisterPageRequest messages. The list is sent even when no
        /// branch matched and it is empty.
        /// </summary>
        private void InsertSpecificPages()
        {
            var requestMessages = new FdtList<DtmRequestMessage>();
            string DtmElectronicType = DeviceCasing.GetDtmElectrnicType(DeviceName);
            // The checks use substring containment in a fixed order, Mpc, then Mpt, then Msp. A
            // type string containing more than one of these gets only the first matching set of
            // pages.
            if (DtmElectronicType.Contains("Mpc"))
            {
                PageSelectorItemViewModel AnalogOutputSelector = new PageSelectorItemViewModel(GuiT("AnalogOutput"), "AnalogOutput", typeof(AnalogOutput), new AnalogOutputViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel AnalogOutputCalibSelector = new PageSelectorItemViewModel(GuiT("AnalogOutputCalib"), "AnalogOutputCalib", typeof(AnalogOutputCalib), new AnalogOutputCalibViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel AlarmsSelector = new PageSelectorItemViewModel(GuiT("AlarmsConfig"), "AlarmsConfig", typeof(AlarmsConfig), new AlarmsConfigViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel SensorTrimSelector = new PageSelectorItemViewModel(GuiT("SensorTrim"), "SensorTrim", typeof(SensorTrim), new SensorTrimViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MpcRestoreSelector = new PageSelectorItemViewModel(GuiT("Restore"), "Restore", typeof(MpcRestore), new RestoreViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MpcTemperatures = new PageSelectorItemViewModel(GuiT("Temperatures"), "Temperatures", typeof(MpcTemperatures), new MpcTemperaturesViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MpcOthersSelector = new PageSelectorItemViewModel(GuiT("Others"), "Others", typeof(MpcOthers), new MpcOthersViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(AnalogOutputSelector);
                PageSelectorViewModel.AddNode(AnalogOutputCalibSelector);
                PageSelectorViewModel.AddNode(AlarmsSelector);
                PageSelectorViewModel.AddNode(SensorTrimSelector);
                PageSelectorViewModel.AddNode(MpcRestoreSelector);
                PageSelectorViewModel.AddNode(MpcTemperatures);
                PageSelectorViewModel.AddNode(MpcOthersSelector);

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = AnalogOutputSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = AnalogOutputCalibSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = AlarmsSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = SensorTrimSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MpcRestoreSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MpcTemperatures.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MpcOthersSelector.Id });

            }
            else if (DtmElectronicType.Contains("Mpt"))
            {
                (DashboardSelector.PageViewModel as DashboardViewModel).IsMptDev = true;
                PageSelectorItemViewModel AlarmsConfigSelector = new PageSelectorItemViewModel(GuiT("AlarmConfig"), "AlarmConfig", typeof(MptAlarmConfig), new MptAlarmConfigViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MptAnalogOutputCalibSelector = new PageSelectorItemViewModel(GuiT("AnalogOutputCalib"), "AnalogOutputCalib", typeof(MptAnalogOutputCalib), new MptAnalogOutputCalibViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MptRestoreSelector = new PageSelectorItemViewModel(GuiT("Restore"), "Restore", typeof(MptRestore), new RestoreViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MptTemperatures = new PageSelectorItemViewModel(GuiT("Temperatures"), "Temperatures", typeof(MptTemperatures), new MptTemperaturesViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MptSensorTrimSelector = new PageSelectorItemViewModel(GuiT("SensorTrim"), "SensorTrim", typeof(MptSensorTrim), new MptSensorTrimViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(AlarmsConfigSelector);
                PageSelectorViewModel.AddNode(MptRestoreSelector);
                PageSelectorViewModel.AddNode(MptAnalogOutputCalibSelector);
                PageSelectorViewModel.AddNode(MptTemperatures);
                PageSelectorViewModel.AddNode(MptSensorTrimSelector);

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = AlarmsConfigSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MptRestoreSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MptAnalogOutputCalibSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MptTemperatures.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MptSensorTrimSelector.Id });
            }
            else if (DtmElectronicType.Contains("Msp"))
            {
                PageSelectorItemViewModel MspAnalogOutputSelector = new PageSelectorItemViewModel(GuiT("AnalogOutput"), "AnalogOutput", typeof(MspAlarmsConfig), new MspAnalogOutputViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MspAnalogOutputCalibSelector = new PageSelectorItemViewModel(GuiT("AnalogOutputCalib"), "AnalogOutputCalib", typeof(MptAnalogOutputCalib), new MptAnalogOutputCalibViewModel(), this) { IsSelected = false };
                PageSelectorItemViewModel MspRestoreSelector = new PageSelectorItemViewModel(GuiT("Restore"), "Restore", typeof(MpcRestore), new RestoreViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(MspAnalogOutputSelector);
                PageSelectorViewModel.AddNode(MspAnalogOutputCalibSelector);
                PageSelectorViewModel.AddNode(MspRestoreSelector);

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MspAnalogOutputSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MspAnalogOutputCalibSelector.Id });
                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = MspRestoreSelector.Id });
            }

            // The proof-test pages depend on exact, case-sensitive device names, not on the
            // electronics type. They are checked independently of the branches above.
            if(DeviceName == "APC-2000ALW SAFETY" || DeviceName == "APR-2000ALW SAFETY")
            {
                PageSelectorItemViewModel SilProofTestSelector = new PageSelectorItemViewModel(GuiT("SilProofTest"), "SilProofTest", typeof(SilProofTest), new SilProofTestViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(SilProofTestSelector);
                // Keeps the SIL page view model so that wizard popups opened through AddPopup can
                // reach it.
                _silViewModel = SilProofTestSelector.PageViewModel as ISilViewModel;

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = SilProofTestSelector.Id });
            }

            if (DeviceName == "Li-24G SAFETY" || DeviceName == "Li-24L SAFETY")
            {
                PageSelectorItemViewModel SilProofTestSelector = new PageSelectorItemViewModel(GuiT("SilProofTest"), "SilProofTest", typeof(MptSilProofTest), new MptSilProofTestViewModel(), this) { IsSelected = false };

                PageSelectorViewModel.AddNode(SilProofTestSelector);
                _silViewModel = SilProofTestSelector.PageViewModel as ISilViewModel;

                requestMessages.Add(new RegisterPageRequest(InvokeId) { PageId = SilProofTestSelector.Id });
            }

            SendRequestMessages(requestMessages);
        }

        /// <summary>
        /// Adds the menu line header, the alarm list and the user-changes page after the device
        /// pages. Only the two real pages are registered; the menu line node has no page type or
        /// view model and is created expanded.
        /// </summary>
        public void InsertUserPages()
        {
            PageSelectorItemViewModel menuLineSelector = new PageSelectorItemViewModel(GuiT("menuLine"), "MenuLine", this) { IsSelected = false, IsExpanded = true };
            PageSelectorItemViewModel AlarmSelector = new PageSelectorItemViewModel(GuiT("AlarmList"), "AlarmList", typeof(AlarmList), new AlarmListViewModel(), this) { IsSelected = false };
            PageSelectorItemViewModel userChangesSelector = new PageSelectorItemViewModel(GuiT("UserChanges"), "UserChanges", typeof(UserChanges), new UserChangesViewModel(), this) { IsSelected = false };

            PageSelectorViewModel.AddNode(menuLineSelector);
            PageSelectorViewModel.AddNode(AlarmSelector);
            PageSelectorViewModel.AddNode(userChangesSelector);

            var requestMessages = new FdtList<DtmRequestMessage>
            {
                new RegisterPageRequest(InvokeId) { PageId = AlarmSelector.Id },
                new RegisterPageRequest(InvokeId) { PageId = userChangesSelector.Id }
            };

            SendRequestMessages(requestMessages);
        }

        
        /// <summary>
        /// Sets both DTM paths every time. Values are copied from UserPreferences.xml in the temp
        /// path only if that file exists; otherwise the Preferences fields keep what they already
        /// had. Language is not among the values copied here.
        /// </summary>
        private void LoadPreferences()
        {
            Preferences.DtmsTempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Brasatra\DTMs";
            Preferences.DtmsRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (File.Exists(Preferences.DtmsTempPath + @"\UserPreferences.xml"))
            {
                XmlOperations.UserPreferences preferences = new XmlOperations().LoadPreferences();
                Preferences.SignificantPrecision = preferences.SignificantPrecision;
                Preferences.ValuePrecision = preferences.ValuePrecision;
                Preferences.SelectedPrecision = preferences.SelectedPrecision;
                Preferences.FontTextSize = preferences.FontTextSize;
                Preferences.FontValueSize = preferences.FontValueSize;
                Preferences.GaugePrecision = preferences.GaugePrecision;
                Preferences.Layout = preferences.Layout;
            }
        }

        /// <summary>
        /// Called from the UiControl setter. It subscribes a handler to Loaded, so all settings and
        /// the theme are applied only once the control is actually loaded, each time that event
        /// fires.
        /// </summary>
        private void OnUiControlLoaded()
        {
            UiControl.Loaded += delegate
            {
                // The header size follows the text size only from 16 upward. For example, 14
                // leaves the header at its dictionary default, while 18 sets both to 18.
                if (Preferences.FontTextSize >= 16)
                {
                    UiControl.Resources["FontHeaderTextSize"] = Preferences.FontTextSize;
                }
                UiControl.Resources["FontTextSize"] = Preferences.FontTextSize;
                UiControl.Resources["FontValueSize"] = Preferences.FontValueSize;
                UiControl.Resources["GaugePrecision"] = Preferences.GaugePrecision;
                UiControl.Resources["SelectedPrecisionResource"] = Preferences.SelectedPrecision;
                // From here on, SavePreferences may send, so theme changes made before the load
                // are not saved.
                UserPreferencesInitialized = true;
                UiControl.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Brasatra.HartDevice.Dtm.Gui;component/Controls/HartControls.xaml", UriKind.RelativeOrAbsolute) });
                Uri uri = null;
                if (SelectedTheme != null)
                {
                    // The theme dictionary name is the branding prefix followed by the token of
                    // the theme at the same index as the selected display name.
                    uri = new Uri(string.Format("pack://application:,,,/Brasatra.SharedLib.Dtm;component/Gui/Themes/{0}{1}.xaml", _brandingName, ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token, UriKind.RelativeOrAbsolute));
                }
                
                // Called with a null URI when no theme is selected.
                ThemeSelector.SetCurrentThemeDictionary(UiControl, uri);

                var requestMessages = new FdtList<DtmRequestMessage>();
                // The revision is requested only after the control has loaded. Its response fills
                // DeviceHartRevision and DeviceCpuRevision in ProcessMessages.
                requestMessages.Add(new InitDeviceRevisionRequest(InvokeId));
                SendRequestMessages(requestMessages);
            };
        }

        
        /// <summary>
        /// Shows preferences by adding a popup to OnlinePopupContent. Its view model receives the
        /// same collection and the UI control.
        /// </summary>
        private void OpenPreferences()
        {
            PreferencesPopup preferencesPopup = new PreferencesPopup()
            {
                PopupViewModel = new PreferencesViewModel("Preferences", this, UiControl, OnlinePopupContent)
            };
            OnlinePopupContent.Add(preferencesPopup);
        }

        public UserControl UiControl
        {
            get { return _uiControl; }
            set
            {
                // Each assignment also subscribes another Loaded handler through
                // OnUiControlLoaded.
                SetProperty(ref _uiControl, value, "UiControl");
                OnUiControlLoaded();
            }
        }
        private UserControl _uiControl;

        public IResourceProvider DeviceModelResourceProvider
        {
            get { return _deviceModelResourceProvider; }
            set
            {
                SetProperty(ref _deviceModelResourceProvider, value, "DeviceModelResourceProvider");
            }
        }
        private IResourceProvider _deviceModelResourceProvider;

        public ReadOnlyCollection<LanguageSelection> LanguageSelections
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter does not check for null; _selectedLanguage.Culture is read right after the
        /// store.
        /// </summary>
        public LanguageSelection SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                SetProperty(ref _selectedLanguage, value, "SelectedLanguage");

                SetCulture(_selectedLanguage.Culture);

                // Setting the thread defaults makes threads without their own culture, such as
                // timer callbacks, use the chosen language as well.
                CultureInfo.DefaultThreadCurrentUICulture = _selectedLanguage.Culture;
                CultureInfo.DefaultThreadCurrentCulture = _selectedLanguage.Culture;
            }
        }

        public string DeviceLogo
        {
            get { return _deviceLogo; }
            set
            {
                SetProperty(ref _deviceLogo, value, "DeviceLogo");
            }
        }

        public string VendorLogo
        {
            get { return _vendorLogo; }
            set
            {
                SetProperty(ref _vendorLogo, value, "VendorLogo");
            }
        }

        public ObservableCollection<string> ThemeCollections
        {
            get;
            set;
        }

        /// <summary>
        /// Every assignment, including the one UpdateTranslation makes after a language change,
        /// applies the theme and may save preferences.
        /// </summary>
        public string SelectedTheme
        {
            get { return _selectedTheme; }
            set
            {
                SetProperty(ref _selectedTheme, value, "SelectedTheme");
                OnSelectedThemeChanged();
            }
        }

        public bool CyclicHistoricalReading
        {
            get => _cyclicHistoricalReading;
            set => SetProperty(ref _cyclicHistoricalReading, value, "CyclicHistoricalReading");
        }

        public AlarmListViewerViewModel AlarmsViewerViewModel
        {
            get => _alarmsViewerViewModel;
            set => SetProperty(ref _alarmsViewerViewModel, value, "AlarmsViewerViewModel");
        }
        private AlarmListViewerViewModel _alarmsViewerViewModel;


        public CommandHandler PreferencesCommand { get; set; } = null;

        public Brasatra.HartDevice.Dtm.Shared.Revision DeviceCpuRevision { get; set; }
        public HartRevision DeviceHartRevision { get; set; }


        /// <summary>
        /// The order of these tokens defines the theme indexes stored in Preferences.Layout.
        /// </summary>
        private static readonly ResourceToken[] ThemeTokens =
        {
            new ResourceToken("", "Light"),
            new ResourceToken("", "Dark"),
        };

        /// <summary>
        /// Builds the theme URI like the load handler does. Once a control exists, it applies the
        /// theme, stores the index as Preferences.Layout and asks SavePreferences to send it.
        /// </summary>
        private void OnSelectedThemeChanged()
        {
            Uri uri = null;
            if (SelectedTheme != null)
            {
				uri = new Uri(string.Format("pack://application:,,,/Brasatra.SharedLib.Dtm;component/Gui/Themes/{0}{1}.xaml", _brandingName, ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token, UriKind.RelativeOrAbsolute));
            }

            if (UiControl != null)
            {
                // Invoke runs the delegate on the dispatcher of the calling thread, so the apply
                // and save steps run before this method returns.
                Dispatcher.CurrentDispatcher.Invoke(new Action(delegate
                {
                    ThemeSelector.SetCurrentThemeDictionary(UiControl, uri);
                    Preferences.Layout = ThemeCollections.IndexOf(SelectedTheme);
                    SavePreferences();
                }));
            }
        }

        /// <summary>
        /// Runs on a timer thread. It asks for the latest alarms, whose response is handled in
        /// ProcessMessages, then re-arms itself for 10 s unless CloseGui has disposed the timers.
        /// </summary>
        private void CyclicAlarmsTimerTick(object state)
        {
            var requestMessages = new FdtList<DtmRequestMessage>
            {
                new GetLastAlarmsRequest(InvokeId)
            };

            SendCancellableRequestMessages(requestMessages);

            lock (_cyclicReadAlarmsTimer)
            {
                if (!_cyclicTimersDisposed)
                    _cyclicReadAlarmsTimer.Change(_timerTick, -1);
            }
        }

        /// <summary>
        /// Every exception is swallowed so that the re-arm below still runs and the tick continues.
        /// </summary>
        private void CyclicTimerTick(object state)
        {
            try
            {
                // A selected node without a page view model gives an empty page id. This never
                // equals the chart id, so the chart requests below are still sent.
                string pageId = PageSelectorViewModel.SelectedNode.PageViewModel == null ? "" : PageSelectorViewModel.SelectedNode.PageViewModel.PageId;
                // When historical reading is on and the Chart page is not shown, its controls are
                // refreshed from the device. Only ParameterControlViewModel instances whose
                // Refreshing flag is set are refreshed, and this is done as a cancellable request.
                if (_cyclicHistoricalReading && pageId != ChartSelector.PageViewModel.PageId)
                {
                    ChartSelector.PageViewModel.RefreshControlData(DataSource.Device, CancellableUiRequest.Cancellable, (m) => m is ParameterControlViewModel && ((ParameterControlViewModel)m).Refreshing, CyclicReadMessageHandler);
                }
                GetChartContorlData();
            }
            catch
            {

            }
            lock (_cyclicReadTimer)
            {
                if (!_cyclicTimersDisposed)
                    _cyclicReadTimer.Change(_timerTick, -1);
            }

        }

        /// <summary>
        /// While the Chart page is not selected, each tick either requests chart data or, with
        /// historical reading off, sends a request for empty chart data. Nothing is sent while the
        /// Chart page is selected.
        /// </summary>
        private void GetChartContorlData()
        {
            string pageId = PageSelectorViewModel.SelectedNode.PageViewModel == null ? "" : PageSelectorViewModel.SelectedNode.PageViewModel.PageId;
            if (pageId != ChartSelector.PageViewModel.PageId)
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
                SendCancellableRequestMessages(requestMessages);
            }
        }

        /// <summary>
        /// Receives the responses of the cyclic chart refresh started in CyclicTimerTick.
        /// </summary>
        private void CyclicReadMessageHandler(IEnumerable<DtmResponseMessage> responseMessages)
        {
        }

        /// <summary>
        /// The timers are stopped first, so no tick sends requests during closing. The closing
        /// request is then sent, and a background task polls every 200 ms until ProcessMessages
        /// sees the ClosingGuiResponse. Only then do the close, wait, dispose and completion steps
        /// run, in that order.
        /// </summary>
        public async void CloseGui(ManualDtmOperation operation, ProgressCallback progress)
        {
            lock (_cyclicReadTimer)
            {
                // The flag is set before either timer is disposed, so a tick that runs later sees
                // it under its lock and skips Change.
                _cyclicTimersDisposed = true;
                _cyclicReadTimer.Dispose();
            }
            lock (_cyclicReadAlarmsTimer)
            {
                _cyclicReadAlarmsTimer.Dispose();
            }
            var manualMessages = new FdtList<DtmRequestMessage>
            {
                new ClosingGuiRequest(InvokeId)
            };

            SendCancellableRequestMessages(manualMessages);
            await Task.Run(() =>
            {
                while (!isBlInformedAboutClosing)
                    Thread.Sleep(200);
                PerformCloseOperation(progress);
                WaitForPendingOperations();
                Dispose();
                operation.SetCompleted();
            });
        }

        /// <summary>
        /// Sends the current Preferences values as one request, but only after the control has
        /// loaded and while a theme is selected.
        /// </summary>
        private void SavePreferences()
        {
            if (UserPreferencesInitialized && SelectedTheme != null)
            {
                var requestMessages = new FdtList<DtmRequestMessage>
                {
                    new SavePreferencesRequest(InvokeId)
                    {
                        GaugePrecision = Preferences.GaugePrecision, ValuePrecision = Preferences.ValuePrecision, FontTextSize = Preferences.FontTextSize, FontValueSize = Preferences.FontValueSize, Language = Preferences.Language, SelectedPrecision = Preferences.SelectedPrecision,
                        Layout = Preferences.Layout, SignificantPrecision = Preferences.SignificantPrecision
                    }
                };

                SendRequestMessages(requestMessages);           
            }
        }

        /// <summary>
        /// Clears the one-time skip of the first online refresh when a page is selected while the
        /// parameter summary is still Initial. The next online event then refreshes from the
        /// device.
        /// </summary>
        private void OnlineParameterUiViewModel_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (_firstRefreshAfterInitial && PageSelectorViewModel.ParameterSummaryState == ParameterState.Initial)
            {
                _firstRefreshAfterInitial = false;
            }
        }

        /// <summary>
        /// Re-translates the theme names in place after a culture change and reselects by position,
        /// because the selected display text changes with the language. ThemeCollections is null
        /// when this runs during CustomInitialize.
        /// </summary>
        private void UpdateTranslation(object sender, EventArgs e)
        {
            if (ThemeCollections != null)
            {
                int selectedPosition = ThemeCollections.IndexOf(SelectedTheme);

                for (int i = 0; i < ThemeTokens.Length; i++)
                {
                    ThemeCollections[i] = TranslateToken(ThemeTokens[i]);
                }

                // Reassigning goes through the setter, so after a language change the theme is
                // applied again and, once the control has loaded, saved.
                SelectedTheme = ThemeCollections[selectedPosition];                                
            }
        }

        /// <summary>
        /// Opens a wizard popup for the given parameter ids. It is added to OnlinePopupContent and
        /// passed the SIL view model, which is null unless a proof-test page was added.
        /// </summary>
        public void AddPopup(string popupTitle, List<string> parameterIds)
        {
            WizardPopupViewModel calibrationPopupViewModel = new WizardPopupViewModel(popupTitle, parameterIds, this, OnlinePopupContent, _silViewModel);
            WizardPopup calibrationPopup = new WizardPopup()
            {
                PopupViewModel = calibrationPopupViewModel
            };
            OnlinePopupContent.Add(calibrationPopup);
        }

        protected override void HandleInitializeUploadResponse(InitializeUploadResponse initializeUploadResponse)
        {
            base.HandleInitializeUploadResponse(initializeUploadResponse);
        }

        /// <summary>
        /// The three message types handled here return early and are not passed to the base class.
        /// Every other message, and any message whose handling throws, is logged if needed and then
        /// passed to base.ProcessMessages.
        /// </summary>
        protected override void ProcessMessages(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is InitDeviceRevisionResponse)
                {
                    DeviceHartRevision = (dtmResponseMessage as InitDeviceRevisionResponse).HartRevision;
                    // Stays null when the response carries no HART revision.
                    DeviceCpuRevision = DeviceHartRevision?.DeviceCpuSoftRevision;
                    return;
                }
                else if (dtmResponseMessage is GetLastAlarmsResponse)
                {
                    // Alarms that arrive before the viewer exists are dropped. Otherwise each raw
                    // entry is wrapped in an Alarm and the whole list is passed to the viewer at
                    // once.
                    if (AlarmsViewerViewModel != null)
                    {
                        List<Alarm> alarms = new List<Alarm>();
                        (dtmResponseMessage as GetLastAlarmsResponse).Alarms.ForEach(a => { alarms.Add(new Alarm(a)); });
                        AlarmsViewerViewModel.AddAlarm(alarms);
                    }
                    return;
                }
                else if (dtmResponseMessage is ClosingGuiResponse)
                {
                    // Releases the polling loop in CloseGui.
                    isBlInformedAboutClosing = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                LogException("ProcessMessages", ex);
            }
            base.ProcessMessages(dtmResponseMessage);
        }

        /// <summary>
        /// The base class handles the events first. After that, going offline or losing the
        /// connection makes every page show cached values, while going online makes every page read
        /// from the device again.
        /// </summary>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (DtmEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is DtmGoOfflineEventData || eventMessage is ConnectionAbortedEventData)
                {
                    PageSelectorViewModel.Iterate((node, state) =>
                    {
                        if (node.PageViewModel != null)
                        {
                            node.PageViewModel.RefreshControlData(DataSource.Cache);
                        }
                    });
                }
                else if (eventMessage is DtmGoOnlineEventData || eventMessage is DtmGoConnectedOnlineEventData)
                {
                    // re-refresh after connecting to device
                    if (_firstRefreshAfterInitial)
                    {
                        // Only the first online event after start is skipped, and only if no page
                        // selection during the Initial state has already cleared the flag.
                        _firstRefreshAfterInitial = false;
                        continue;
                    }

                    PageSelectorViewModel.Iterate((node, state) =>
                    {
                        if (node.PageViewModel != null)
                        {
                            node.PageViewModel.RefreshControlData(DataSource.Device);
                        }
                    });
                }
            }
        }
    }
}
