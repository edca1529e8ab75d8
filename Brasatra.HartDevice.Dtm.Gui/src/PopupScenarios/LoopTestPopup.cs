/*
 * Runs a four-step wizard in which the user types a float value, sends it to the device as a
 * command, and then writes "0" back to the fixed-current parameter before the wizard closes. The
 * constructor builds every slide up front and wires their commands. On the third slide, the Set
 * button sends the typed value and ExecutionResponseAction handles the device reply; a successful
 * reply to command 40 is what prompts that slide's Next to re-check. Once a value has been sent,
 * both the close button and the last slide's Revert button lead to Execute, which writes the
 * parameter and closes the wizard.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using Fdt.Frame.AuditTrail;
using Brasatra.HartUniversal.Dtm;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartUniversal.Dtm.Commands;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class LoopTestPopup : WizardScenarioModel
    {
        string _paramValue;
        /// <summary>
        /// Two-way bound to the third slide's second text box. The setter also raises
        /// CanExecuteChanged on _executeCmd, so the Set button re-checks CanExecute whenever the
        /// text changes.
        /// </summary>
        public string ParamValue
        {
            get { return _paramValue; }
            set { SetProperty(ref _paramValue, value, "ParamValue"); _executeCmd.RaiseCanExecuteChanged(); }
        }
        /// <summary>
        /// Kept as a field because InitializeValues fills this slide's unit labels after the
        /// constructor has finished.
        /// </summary>
        StandardReadWriteParamPopup slideReadWrite;

        CommandHandler<object> _executeCmd;
        /// <summary>
        /// One culture is used both to validate and to parse ParamValue. For example, "4,5" becomes
        /// 4.5 under a comma-decimal culture, but under the invariant culture Convert.ToSingle
        /// reads the comma as a group separator and returns 45.
        /// </summary>
        private CultureInfo cultureInfo;

        public LoopTestPopup(WizardScenarios wizardScenarios)
        {
            Title = "LoopTest";

            WizardScenarios = wizardScenarios;

            SydaRio.DtmManager.Gui.ViewModel.IDtmUiViewModel dtmVM = WizardScenarios.GetDtmUiViewModel();
            cultureInfo = dtmVM.CurrentCulture;
            // After a culture change, the culture is refreshed, the wizard values are reloaded and
            // ParamValue is cleared, so text typed under the old separator is never parsed with
            // the new one. Clearing goes through the setter, so the Set button re-checks as well.
            dtmVM.CurrentCultureChanged += (sender, e) =>
            {
                cultureInfo = dtmVM.CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                ParamValue = "";
            };

            // First slide: an introduction whose Previous button is hidden and disabled, since no
            // slide comes before it.
            StandardPopup slide = new StandardPopup();
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "LoopTest_Slide1_Line1"));
            slide.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "PressNextToStart"));


            Slides.Add(
                new WizardSlide
                {
                    Slide = slide,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Hidden,
                    PreviousBtnEnabled = false,
                    NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );


            // Second slide: a warning, shown before the user reaches the value entry, with both
            // navigation buttons active.
            slide = new StandardPopup();
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "WARN_LoopRemove"));

            Slides.Add(
                new WizardSlide
                {
                    Slide = slide,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Visible,
                    PreviousBtnEnabled = true,
                    NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );

            slideReadWrite = new StandardReadWriteParamPopup();
            slideReadWrite.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideReadWrite.TextLine1, slideReadWrite, "LoopTest_Slide3_Line1"));
            // The first box shows online parameter 1 as supplied by WizardScenarios, while the
            // second box is bound to this popup's ParamValue.
            slideReadWrite.TextBoxL1.SetBinding(TextBox.TextProperty, wizardScenarios.GetBindingOnlineParameter1Value());
            slideReadWrite.SetBtn.Visibility = Visibility.Visible;
            slideReadWrite.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slideReadWrite.TextLine2, slideReadWrite, "LoopTest_Slide3_Line2"));
            Binding bind = new Binding("ParamValue");
            // The PropertyChanged trigger pushes each keystroke into ParamValue instead of waiting
            // for the box to lose focus, which keeps the Set button's enabled state current while
            // typing.
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bind.Source = this;
            slideReadWrite.TextBoxL2.SetBinding(TextBox.TextProperty, bind);

            // The unit labels are filled each time the slide loads, rather than in the
            // constructor.
            slideReadWrite.Loaded += (sender, e) =>
            {
                InitializeValues();
            };

            // Set runs SetCurrentLoop and is gated by CanExecute. Next is gated by CanGoNext,
            // which stays false until a value has been sent.
            _executeCmd = new CommandHandler<object>(SetCurrentLoop, CanExecute);
            slideReadWrite.SetBtn.Command = _executeCmd;
            _setCurrentDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNext);

            Slides.Add(
                new WizardSlide
                {
                    Slide = slideReadWrite,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Visible,
                    PreviousBtnEnabled = true,
                    NextBtn = _setCurrentDone,
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );

            // Last slide: Next is relabelled Revert and runs Execute(object), which writes the
            // parameter and closes instead of advancing.
            slide = new StandardPopup();
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, "LoopTest_Slide4_Line1"));

            Slides.Add(
                new WizardSlide
                {
                    Slide = slide,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    NextBtnContent = "Revert",
                    PreviousBtnVisible = Visibility.Visible,
                    PreviousBtnEnabled = true,
                    NextBtn = new CommandHandler<object>(Execute),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious)
                }
            );
        }

        /// <summary>
        /// Set to true in AddSetFloatRequest as soon as a request is built, before any device reply
        /// arrives.
        /// </summary>
        bool _canGoNext;
        CommandHandler<object> _setCurrentDone;

        private bool CanGoNext(object arg)
        {
            return _canGoNext;
        }

        private void InitializeValues()
        {
            slideReadWrite.TextLine1Unit.Text = WizardScenarios.GetOnlineParameter1Unit();
            slideReadWrite.TextLine2Unit.Text = WizardScenarios.GetOnlineParameter2Unit();
        }

        /// <summary>
        /// Set is enabled only when FloatValidation accepts ParamValue under the current culture.
        /// This check comes before Convert.ToSingle in AddSetFloatRequest, which throws
        /// FormatException on text it cannot parse.
        /// </summary>
        private bool CanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(ParamValue, cultureInfo);
        }

        /// <summary>
        /// Replaces the close command, so that closing after a value has been sent also runs
        /// Execute and writes the parameter back instead of simply dismissing the popup.
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute);
        }

        /// <summary>
        /// The previous error text is cleared and the progress indicator hidden before the reply is
        /// checked. A null code compares unequal to Success, so it takes the error branch.
        /// </summary>
        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Hidden;

            if(code == (int)ResponseCode.Success)
            {
                if(cmd == 40) //set current
                {                    
                    _setCurrentDone.RaiseCanExecuteChanged();
                }
            }
            else
            {
                // Shows the translated text for the failing response code, looked up from the
                // command number.
                WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode(code, Resources.ResoureceTranslator.GetGuiResourceProvider());
            }
        }

        /// <summary>
        /// The order matters here. _canGoNext is set first, then progress is shown, the value is
        /// encoded into a Conversion.SizeFloat-byte buffer at offset 0, and the close button is
        /// rerouted. Only then is the request appended, with NewValue keeping the original text.
        /// </summary>
        private void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {            
            _canGoNext = true;
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;

            byte[] executeCommnadData = new byte[Conversion.SizeFloat];
            Conversion.SetFloat(Convert.ToSingle(Value, cultureInfo), executeCommnadData, 0);

            IsDirtyChangeCloseBtn();

            list.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = cmd,
                DisplayAlarm = false,
                CommunicationData = executeCommnadData,
                NewValue = Value
            });
        }

        /// <summary>
        /// Sends a single-request list using the LoopTest command and the typed value. It uses
        /// Execute rather than ExecuteAndClose, so the wizard stays open for the reply and the next
        /// slide.
        /// </summary>
        void SetCurrentLoop(object arg)
        {
            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();

            AddSetFloatRequest(requestList, ParamValue, (byte)CommandNumbers.LoopTest);

            WizardScenarios.Execute(requestList);
        }

        /// <summary>
        /// A parameterless overload, needed because the close button uses the non-generic
        /// CommandHandler.
        /// </summary>
        void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// Shared by the Revert button and the rerouted close button. It writes "0" to
        /// FixedCurrentId on page "AnalogOutputCalib" and then closes the wizard through
        /// ExecuteAndClose.
        /// </summary>
        void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestList = new FdtList<DtmRequestMessage>();

            WriteParametersRequest writeParameters = new WriteParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PageId = "AnalogOutputCalib"
            };
            writeParameters.ParameterChangeDesc.Add(new ParameterDescription(ParameterIds.FixedCurrentId, "0", null));

            requestList.Add(writeParameters);

            WizardScenarios.ExecuteAndClose(requestList);
        }

        void cm(object sender, RoutedEventArgs e)
        {
            InitializeValues();
        }
    }
}
