using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.ParameterExposure;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// View model of a <see cref="WizardPopup"/>. The popup id names its scenario: the class
    /// id + "Popup" (a <see cref="WizardScenarioModel"/> in the assembly of the user interface).
    /// The popup shows the scenario's slides one at a time, and hands each reply to the requests
    /// sent with <see cref="GetCustomPageInvokeId"/> to the scenario.
    /// </summary>
    public class WizardPopupViewModel : ViewModelElement
    {
        #region Nested Types

        /// <summary>
        /// The popup's custom page: a text box per parameter of the popup, read from the device
        /// when the popup opens. Its replies go to the controls and then to the scenario.
        /// </summary>
        private class CustomPage : PageViewModel
        {
            private readonly WizardPopupViewModel _popup;

            public CustomPage(WizardPopupViewModel popup)
            {
                _popup = popup;
                PageId = popup.Title;
            }

            public TextBoxControlViewModel GetParameter(int index)
            {
                return index < ControlData.Count ? (TextBoxControlViewModel)ControlData[index] : null;
            }

            protected override void CreateControlData()
            {
                foreach (var parameterId in _popup.ParameterIds ?? new List<string>())
                {
                    ControlData.Add(new TextBoxControlViewModel(parameterId, TextBoxType.Float));
                }
            }

            protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
            {
                base.ProcessMessage(dtmResponseMessage);
                _popup.HandleReply(dtmResponseMessage);
            }
        }

        #endregion

        #region Fields

        private readonly CustomPage _customPage;
        private readonly DtmUiViewModel _owner;
        private readonly ObservableCollection<UserControl> _popupContent;
        private readonly ISilViewModel _silViewModel;
        private readonly List<TranslationBindingSource> _translations = new List<TranslationBindingSource>();
        private int _slideIndex = -1;
        private WizardSlide _currentSlide;
        private string _deviceResponse;
        private Visibility _inProgress = Visibility.Collapsed;
        private Visibility _closeBtnVisible = Visibility.Visible;
        private ICommand _closeBtnCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the popup <paramref name="title"/> of the user interface <paramref name="owner"/>
        /// and its scenario; SIL test status replies go to <paramref name="silViewModel"/>.
        /// </summary>
        public WizardPopupViewModel(string title, List<string> parameterIds, DtmUiViewModel owner, ObservableCollection<UserControl> popupContent, ISilViewModel silViewModel = null)
        {
            Title = title;
            PopupTitleToken = title;
            ParameterIds = parameterIds;
            _owner = owner;
            _popupContent = popupContent;
            _silViewModel = silViewModel;
            CloseBtnCommand = new CommandHandler(Close);
            _customPage = new CustomPage(this);
            _customPage.Initialize(owner);
            if (_customPage.ControlData.Count > 0)
            {
                owner.SendRequestMessages(new FdtList<DtmRequestMessage> { new RegisterPageRequest(_customPage.GetInvokeId()) { PageId = title } });
                _customPage.RefreshControlData(DataSource.Device);
            }

            WizardScenarios = new WizardScenarios(this);
            var scenarioType = owner.GetType().Assembly.GetTypes()
                .First(t => t.Name == title + "Popup" && typeof(WizardScenarioModel).IsAssignableFrom(t));
            Scenario = (WizardScenarioModel)Activator.CreateInstance(scenarioType, WizardScenarios);
            ShowSlide(0);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The popup id.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The text token of the popup's title.
        /// </summary>
        public string PopupTitleToken { get; set; }

        /// <summary>
        /// The translated title of the shown slide.
        /// </summary>
        public string TitleText => TranslateToken(new ResourceToken(string.Empty, CurrentSlide?.PopupTitleToken ?? PopupTitleToken));

        /// <summary>
        /// The parameters the popup works on.
        /// </summary>
        public List<string> ParameterIds { get; }

        /// <summary>
        /// The control of the first of <see cref="ParameterIds"/>, or null.
        /// </summary>
        public TextBoxControlViewModel Param1 => _customPage.GetParameter(0);

        /// <summary>
        /// The control of the second of <see cref="ParameterIds"/>, or null.
        /// </summary>
        public TextBoxControlViewModel Param2 => _customPage.GetParameter(1);

        public WizardScenarios WizardScenarios { get; }

        public WizardScenarioModel Scenario { get; }

        /// <summary>
        /// The shown slide.
        /// </summary>
        public WizardSlide CurrentSlide
        {
            get { return _currentSlide; }
            private set
            {
                SetProperty(ref _currentSlide, value);
                OnPropertyChanged(nameof(MainPopupContent));
                OnPropertyChanged(nameof(NextBtnText));
                OnPropertyChanged(nameof(TitleText));
            }
        }

        /// <summary>
        /// The content of the shown slide.
        /// </summary>
        public UserControl MainPopupContent => CurrentSlide?.Slide;

        /// <summary>
        /// The translated text of the next button.
        /// </summary>
        public string NextBtnText => CurrentSlide?.NextBtnContent == null ? ">" : TranslateToken(new ResourceToken(string.Empty, CurrentSlide.NextBtnContent));

        /// <summary>
        /// The device's answer as shown to the user.
        /// </summary>
        public string DeviceResponse
        {
            get { return _deviceResponse; }
            set { SetProperty(ref _deviceResponse, value); }
        }

        /// <summary>
        /// Visible while a request runs.
        /// </summary>
        public Visibility InProgress
        {
            get { return _inProgress; }
            set { SetProperty(ref _inProgress, value); }
        }

        public Visibility CloseBtnVisible
        {
            get { return _closeBtnVisible; }
            set { SetProperty(ref _closeBtnVisible, value); }
        }

        /// <summary>
        /// The close button; it closes the popup unless a scenario sets its own command.
        /// </summary>
        public ICommand CloseBtnCommand
        {
            get { return _closeBtnCommand; }
            set { SetProperty(ref _closeBtnCommand, value); }
        }

        /// <summary>
        /// The user interface that opened the popup.
        /// </summary>
        public DtmUiViewModel Owner => _owner;

        #endregion

        #region Public methods

        /// <summary>
        /// The invoke id of the popup's requests; their replies go to the scenario.
        /// </summary>
        public Guid GetCustomPageInvokeId()
        {
            return _customPage.GetInvokeId();
        }

        /// <summary>
        /// Translates <paramref name="token"/> in the culture of the user interface.
        /// </summary>
        public string TranslateToken(ResourceToken token)
        {
            return _owner.TranslateToken(token);
        }

        /// <summary>
        /// Translates the texts of the slides again, e.g. after the language changed.
        /// </summary>
        public void ReloadValuesAfterCultureChanged()
        {
            foreach (var translation in _translations)
            {
                translation.Translate();
            }
            OnPropertyChanged(nameof(NextBtnText));
            OnPropertyChanged(nameof(TitleText));
        }

        /// <summary>
        /// Shows slide <paramref name="index"/> of the scenario; an index outside the slides is
        /// ignored.
        /// </summary>
        public void ShowSlide(int index)
        {
            if (index < 0 || index >= Scenario.Slides.Count)
            {
                return;
            }
            _slideIndex = index;
            CurrentSlide = Scenario.Slides[index];
        }

        /// <summary>
        /// The index of the shown slide.
        /// </summary>
        public int SlideIndex => _slideIndex;

        /// <summary>
        /// Removes the popup from the user interface.
        /// </summary>
        public void Close()
        {
            PopupControl.Close(_popupContent, this);
        }

        #endregion

        #region Internal methods

        internal void AddTranslation(TranslationBindingSource translation)
        {
            _translations.Add(translation);
        }

        #endregion

        #region Private methods

        private void HandleReply(DtmResponseMessage reply)
        {
            if (reply is IExecuteCommandResponse commandResponse)
            {
                Scenario?.ExecutionResponseAction(commandResponse.Cmd, commandResponse.Code, commandResponse.ResposneBuffer);
            }
            if (reply is IExecutionBackupResponse backupResponse)
            {
                Scenario?.ExecutionBackupResponseAction(backupResponse.IsReady, backupResponse.Message);
            }
            if (reply is IUpdateSilTestStatusResponse silResponse)
            {
                _silViewModel?.UpdateSilTestViewModel(silResponse);
            }
        }

        #endregion
    }
}
