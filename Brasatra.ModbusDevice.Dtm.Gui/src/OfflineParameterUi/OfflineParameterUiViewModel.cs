/*
 * Drives the offline parameter screen: it builds the parameter pages for the device's electronics
 * type, picks the UI language, and applies the colour theme, fonts and logo. Page setup adds each
 * page to the page selector and queues a registration request for it. It then sends the whole
 * batch, with a device revision request at the end. The revision response, and any later offline
 * data update event, fill DeviceRevision. The theme and font preferences are read from a
 * preferences file at initialization and applied when the control raises Loaded. Changing the
 * theme afterwards re-applies the theme dictionary and saves the preferences.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brasatra.ModbusDevice.Dtm.Configuration;
using Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.MpcPages;
using Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi.PemPages;
using Brasatra.ModbusDevice.Dtm.Gui.Resources;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.ModbusDevice.Dtm.Shared.Resources;
using Brasatra.ModbusDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.Tools;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter.Utilities;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Gui;

namespace Brasatra.ModbusDevice.Dtm.Gui.OfflineParameterUi
{
    public class OfflineParameterUiViewModel : SydaRio.DtmManager.Gui.ViewModel.DtmUiViewModel
    {
        private LanguageSelection _selectedLanguage;
        /// <summary>
        /// Becomes true only after the Loaded handler has pushed the preferences into the control's
        /// resources. Until then SavePreferences sends nothing.
        /// </summary>
        private bool UserPreferencesInitialized;
        private string _selectedTheme;
        /// <summary>
        /// The order matters: index i here matches index i in ThemeCollections and the number
        /// stored in Preferences.Layout. Each token also names the theme XAML file.
        /// </summary>
        private readonly ResourceToken[] ThemeTokens =
        {
            new ResourceToken(string.Empty, "Light"),
            new ResourceToken(string.Empty, "Dark"),
        };

        private UserControl _uiControl;
        private bool _deviceRevisionLoaded;
        private string _productName;

        #region Public Properties
        /// <summary>
        /// This assumes the base class's PageSelector is a PageSelectorViewModel; any other type
        /// makes the cast throw.
        /// </summary>
        public PageSelectorViewModel PageSelectorViewModel { get { return (PageSelectorViewModel)PageSelector; } }      

        public DeviceRevision DeviceRevision { get; set; }

        public ObservableCollection<UserControl> OfflinePopupContent { get; set; } = new ObservableCollection<UserControl>();
        public IResourceProvider DeviceModelResourceProvider { get; internal set; }
        public CommandHandler PreferencesCommand { get; set; }

        /// <summary>
        /// Stays the generic logo until SetDeviceLogo finds an image accepted for the current
        /// device name.
        /// </summary>
        private string _deviceLogo = "../Images/DeviceLogo.png";

        public UserControl UiControl
        {
            get
            {
                return _uiControl;
            }

            set
            {
                SetProperty(ref _uiControl, value);
                // Subscribes to the control's Loaded event, so preferences and theme are applied
                // only once the control is actually loaded.
                OnUiControlLoaded();
            }
        }

        public ReadOnlyCollection<LanguageSelection> LanguageSelections { get; private set; }

        public LanguageSelection SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }

            set
            {
                SetProperty(ref _selectedLanguage, value);
                
                // A null selection throws here at the Culture access. The two default culture
                // assignments also set the culture for threads created later in the process.
                SetCulture(_selectedLanguage.Culture);
                CultureInfo.DefaultThreadCurrentUICulture = _selectedLanguage.Culture;
                CultureInfo.DefaultThreadCurrentCulture = _selectedLanguage.Culture;
            }
        }

        public ObservableCollection<string> ThemeCollections { get; set; }
                        
        public string DeviceLogo
        {
            get => _deviceLogo;
            set => SetProperty(ref _deviceLogo, value);
        }
        public string SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                SetProperty(ref _selectedTheme, value);
                OnSelectedThemeChanged();
            }
        }

        #endregion Public Properties


        /// <summary>
        /// The base is always given the Offline mode, which OfflineParameterUiFunction reads back
        /// as its operation mode.
        /// </summary>
        public OfflineParameterUiViewModel(IUiFunctionState uiFunctionState) : base(uiFunctionState, SydaRio.DtmManager.Gui.OperationMode.Offline)
        {
        }

        protected override void CreatePageViewModels()
        {
            InsertSpecificPages();
        }

        private void SetupMpcParams(FdtList<DtmRequestMessage> reqList)
        {
            // Each page is added to the selector, and a RegisterPageRequest carrying the page
            // item's Id is queued. InsertSpecificPages sends the queued requests later as one
            // batch.
            var parametersItem = new PageSelectorItemViewModel(GuiT("Parameters"), nameof(Parameters), typeof(Parameters), new ParametersViewModel(), this) { IsSelected = true };
            PageSelectorViewModel.AddNode(parametersItem);
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = parametersItem.Id });

            // The LCD page is added only for product names starting with "AP". Such a product ends
            // up with two pages, Parameters and Lcd, and any other product gets Parameters alone.
            if (_productName.StartsWith("AP"))
            {
                var lcdItem = new PageSelectorItemViewModel(GuiT("Lcd"), nameof(Lcd), typeof(Lcd), new LcdViewModel(), this) { IsSelected = false };
                PageSelectorViewModel.AddNode(lcdItem);
                reqList.Add(new RegisterPageRequest(InvokeId) { PageId = lcdItem.Id });
            }
        }

        private void SetupPemParams(FdtList<DtmRequestMessage> reqList)
        {

            // Seven PEM pages are created, and only Device Identification starts selected.
            var deviceIdentificationItem = new PageSelectorItemViewModel(GuiT("DeviceIdentification"), nameof(DeviceIdentification), typeof(DeviceIdentification), new DeviceIdentificationViewModel(), this) { IsSelected = true };
            var analogOutputItem = new PageSelectorItemViewModel(GuiT("AnalogOutput"), nameof(AnalogOutput), typeof(AnalogOutput), new AnalogOutputViewModel(), this) { IsSelected = false };
            var pulseOutputItem = new PageSelectorItemViewModel(GuiT("PulseOutput"), nameof(PulseOutput), typeof(PulseOutput), new PulseOutputViewModel(), this) { IsSelected = false };
            var binaryOutputItem = new PageSelectorItemViewModel(GuiT("BinaryOutput"), nameof(BinaryOutput), typeof(BinaryOutput), new BinaryOutputViewModel(), this) { IsSelected = false };
            var inputConfigItem = new PageSelectorItemViewModel(GuiT("InputConfig"), nameof(InputConfig), typeof(InputConfig), new InputConfigViewModel(), this) { IsSelected = false };
            var modbusItem = new PageSelectorItemViewModel(GuiT("Modbus"), nameof(Modbus), typeof(Modbus), new ModbusViewModel(), this) { IsSelected = false };
            var filtersItem = new PageSelectorItemViewModel(GuiT("Filters"), nameof(Filters), typeof(Filters), new FiltersViewModel(), this) { IsSelected = false };

            // The order of the AddNode calls sets the page order in the selector. The registration
            // requests below follow the same order.
            PageSelectorViewModel.AddNode(deviceIdentificationItem);
            PageSelectorViewModel.AddNode(analogOutputItem);
            PageSelectorViewModel.AddNode(pulseOutputItem);
            PageSelectorViewModel.AddNode(binaryOutputItem);
            PageSelectorViewModel.AddNode(inputConfigItem);
            PageSelectorViewModel.AddNode(modbusItem);
            PageSelectorViewModel.AddNode(filtersItem);

            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = deviceIdentificationItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = analogOutputItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = pulseOutputItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = binaryOutputItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = inputConfigItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = modbusItem.Id });
            reqList.Add(new RegisterPageRequest(InvokeId) { PageId = filtersItem.Id });
        }

        protected override void CreateResourceTranslators()
        {
            // Two translators are registered: the DTM's own text resources first, then the
            // parameter module's.
            var dtmTranslator = new ResXResourceTranslator(string.Empty, typeof(TextResources));
            AddResourceTranslator(dtmTranslator);

            var resourceTranslatorParameter = ParameterModuleResourceCreator.CreateResourceTranslator();
            AddResourceTranslator(resourceTranslatorParameter);

            DeviceModelResourceProvider = Shared.Resources.ResourceTranslator.GetDeviceModelResourceProvider(string.Empty);
        }

        protected override void InitializeFdtDataSource()
        {
            SetFdtDataSource(Fdt.Dtm.Ui.DataSource.BaseLayer);
        }

        protected override void CustomInitialize()
        {
            // Only English and Polish are offered.
            var allowedLanguages = new List<LanguageSelection>
            {
                new LanguageSelection(new CultureInfo("en")),
                new LanguageSelection(new CultureInfo("pl")),
            };

            LanguageSelections = new ReadOnlyCollection<LanguageSelection>(allowedLanguages);
            // This is attached before the language is first set. At that moment ThemeCollections
            // is still null, so UpdateTranslation has nothing to do yet.
            CurrentCultureChanged += UpdateTranslation;

            // A language matches the current culture either exactly or through its parent culture.
            // For example, pl-PL matches through its parent pl and selects Polish. A culture such
            // as de-DE matches neither entry and falls back to English at index 0.
            var selection = allowedLanguages.FirstOrDefault(item => item.Culture.Equals(CurrentCulture) || item.Culture.Equals(CurrentCulture.Parent));
            if (selection != null)
            {
                SelectedLanguage = selection;
            }
            else
            {
                SelectedLanguage = allowedLanguages[0];
            }

            ThemeCollections = new ObservableCollection<string>();
            foreach (var item in ThemeTokens)
            {
                // The translated names are added in ThemeTokens order, so a position in this
                // collection maps straight back to its token.
                ThemeCollections.Add(TranslateToken(item));
            }

            PreferencesCommand = new CommandHandler(() => OpenPreferences(), true);

            LoadPreferences();
            // Preferences must be loaded first, and Layout must be 0 or 1 or the indexer throws.
            // Writing the field skips the setter, so the theme is neither applied nor saved here;
            // the Loaded handler applies it later.
            _selectedTheme = ThemeCollections[Preferences.Layout];

            PropertyChanged += HandleOnPropertyChanged;
        }
        private void HandleOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeviceName))
            {
                // The logo is refreshed every time a DeviceName change is announced.
                SetDeviceLogo();
            }
        }
        private void SetDeviceLogo()
        {
            // Slashes are replaced so the name can be used as a file name in the resource path;
            // for example "A/B" becomes "A-B.png".
            string deviceName = DeviceName.Replace('/', '-');
            var uriSource = new Uri($"pack://application:,,,/Brasatra.ModbusDevice.Dtm.Gui;component/Images/{deviceName}.png");
            var converter = new ImageSourceConverter();
            // The logo changes only when the converter accepts the URI; otherwise the previous
            // logo stays.
            if (converter.IsValid(uriSource))
            {
                DeviceLogo = $"../Images/{deviceName}.png";
            }
        }

        private void InsertSpecificPages()
        {
            FdtList<DtmRequestMessage> reqList = new FdtList<DtmRequestMessage>();

            // An electronics type not listed here adds no pages, but the device revision request
            // below is still sent.
            switch (DeviceCasing.GetDtmElectrnicType(_productName))
            {                
                case "PEM-0500":
                case "PEM-1000":
                    SetupPemParams(reqList);
                    break;
                case "Mpc3Modbus":
                    SetupMpcParams(reqList);
                    break;
            }
           
            // The revision request goes last in the same batch as the page registrations. Its
            // response is handled in ProcessMessages.
            reqList.Add(new InitDeviceRevisionRequest(InvokeId));
            SendRequestMessages(reqList);
        }
        /// <summary>
        /// Sends a revision request on its own; used when an offline data update event arrives.
        /// </summary>
        private void LoadDeviceRevison()
        {
            FdtList<DtmRequestMessage> reqList = new FdtList<DtmRequestMessage>();
            reqList.Add(new InitDeviceRevisionRequest(InvokeId));
            SendRequestMessages(reqList);
        }
        private void UpdateTranslation(object sender, EventArgs e)
        {
            if (ThemeCollections != null)
            {
                // The index is taken before the names are retranslated, because the old display
                // text will no longer be found once it is replaced. For example, "Dark" at index 1
                // maps to the new index-1 text in the new language, and that text is then
                // reassigned as the selected theme.
                int currentIndex = ThemeCollections.IndexOf(SelectedTheme);
                for (int i = 0; i < ThemeTokens.Length; i++)
                {
                    ThemeCollections[i] = TranslateToken(ThemeTokens[i]);
                }
                //Force updating
                SelectedTheme = ThemeCollections[currentIndex];
            }           
        }
        private void OnSelectedThemeChanged()
        {
            Uri uriTheme = null;

            // With no selected theme, the null URI is passed through to SetCurrentThemeDictionary.
            if (SelectedTheme != null)
            {
                // The display name's position picks the token, and the token names the file; index
                // 1, for example, loads Dark.xaml.
                uriTheme = new Uri($"pack://application:,,,/Brasatra.SharedLib.Dtm;component/Gui/Themes/{ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token}.xaml", UriKind.RelativeOrAbsolute);
            }

            if (UiControl != null)
            {
                // The work runs synchronously on the current thread's dispatcher. Layout is saved
                // as the theme's index, not its translated name.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    ThemeSelector.SetCurrentThemeDictionary(UiControl, uriTheme);
                    Preferences.Layout = ThemeCollections.IndexOf(SelectedTheme);
                    SavePreferences();
                });
            }
        }
        private void SavePreferences()
        {
            // Nothing is sent before the Loaded handler has run or while no theme is selected, so
            // theme changes made during setup are not saved.
            if (UserPreferencesInitialized && SelectedTheme != null)
            {
                var reqList = new FdtList<DtmRequestMessage>
                {
                    new SavePreferencesRequest(InvokeId)
                };
                SendRequestMessages(reqList);
            }
        }
        private void OpenPreferences()
        {
            PreferencesPopup preferences = new PreferencesPopup();
            preferences.PopupViewModel = new PreferencesViewModel("Preferences", this, UiControl, OfflinePopupContent);
            // Adding the popup to OfflinePopupContent is what shows it. The same collection is
            // handed to the popup's view model.
            OfflinePopupContent.Add(preferences);
        }
        private void LoadPreferences()
        {

            // If the file is missing, every Preferences value keeps what it already had.
            if (System.IO.File.Exists(Preferences.DtmsTempPath + @"\UserPreferences.xml"))
            {
                XmlOperations.UserPreferences userPreferences = new XmlOperations().LoadPreferences();
                Preferences.SignificantPrecision = userPreferences.SignificantPrecision;
                Preferences.ValuePrecision = userPreferences.ValuePrecision;
                Preferences.SelectedPrecision = userPreferences.SelectedPrecision;
                Preferences.FontTextSize = userPreferences.FontTextSize;
                Preferences.FontValueSize = userPreferences.FontValueSize;
                Preferences.GaugePrecision = userPreferences.GaugePrecision;
                Preferences.Layout = userPreferences.Layout;
            }

        }
        private void OnUiControlLoaded()
        {
            UiControl.Loaded += (sender, e) =>
            {
                // The header size is overridden only for text sizes of 16 or more. A size of 14
                // leaves the header resource unchanged, while 18 sets it to 18.
                if (Preferences.FontTextSize >= 16d)
                {
                    UiControl.Resources["FontHeaderTextSize"] = Preferences.FontTextSize;
                }
                UiControl.Resources["FontTextSize"] = Preferences.FontTextSize;
                UiControl.Resources["FontValueSize"] = Preferences.FontValueSize;
                UiControl.Resources["GaugePrecision"] = Preferences.GaugePrecision;
                UiControl.Resources["SelectedPrecisionResource"] = Preferences.SelectedPrecision;
                // Set after the font resources are written, so later theme changes can save the
                // preferences.
                UserPreferencesInitialized = true;

                Uri uriTheme = null;

                //merge Device's specific styles 
                ResourceDictionary rd = new ResourceDictionary();
                // The device-specific styles are merged before the theme dictionary is applied.
                rd.Source = new Uri("pack://application:,,,/Brasatra.ModbusDevice.Dtm.Gui;component/Controls/ModbusControls.xaml", UriKind.RelativeOrAbsolute);
                UiControl.Resources.MergedDictionaries.Add(rd);

                if (SelectedTheme != null)
                {
                    uriTheme = new Uri($"pack://application:,,,/Brasatra.SharedLib.Dtm;component/Gui/Themes/{ThemeTokens[ThemeCollections.IndexOf(SelectedTheme)].Token}.xaml", UriKind.RelativeOrAbsolute);
                }

                // The theme is applied again on every Loaded event of the control.
                ThemeSelector.SetCurrentThemeDictionary(UiControl, uriTheme);
            };
        }

        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            foreach (var eventMessage in eventMessages)
            {
                // Each OfflineDataUpdateMessage in the batch sends its own revision request.
                // Afterwards the base class still receives the whole batch.
                if (eventMessage is OfflineDataUpdateMessage)
                {
                    LoadDeviceRevison();
                }
            }
            base.HandleDtmSpecificEvent(eventMessages);
        }

        protected override void ProcessMessages(DtmResponseMessage dtmResponseMessage)
        {
            try
            {                
                // A revision response is consumed here and never reaches the base class. Other
                // responses, or one whose handling threw and was logged, fall through to the base.
                if (dtmResponseMessage is InitDeviceRevisionResponse)
                {
                    this.DeviceRevision = (dtmResponseMessage as InitDeviceRevisionResponse).DeviceRevision;
                    return;
                }             
            }
            catch (Exception exception)
            {
                LogException(nameof(ProcessMessages), exception);
            }
            base.ProcessMessages(dtmResponseMessage);
        }
                       
        /// <summary>
        /// OfflineParameterUiFunction calls this before initializing the view model, because page
        /// setup reads the name.
        /// </summary>
        internal void SetProductName(string productName)
        {
            _productName = productName;
        }
    }
}
