/*
 * Runs a seven-slide wizard that first sets a loop value and then sends zero (45) and gain (46)
 * trim values typed by the user. It finishes by writing 0 to FixedCurrentId and closing. Typed
 * numbers are validated and converted to float payloads with the view model's current culture.
 * Device replies arrive in ExecutionResponseAction: success on 40 advances the wizard, and success
 * on 45 or 46 sets a flag that enables Next on that slide. SetCurrentLoop clears both flags. Once
 * any value is sent, the close button is rerouted to the same final write.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SydaRio.DtmManager.Gui.ViewModel;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.MpcSpecific.Dtm;
using Fdt.Datatypes.AutoIdentification;
using Fdt.Frame.AuditTrail;
using Fdt.Frame.Error;
using Fdt.Frame.Types;
using Brasatra.HartDevice.Dtm.Shared;
using System.Globalization;
using Brasatra.HartUniversal.Dtm;
using SydaRio.DtmManager.Globalization;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartUniversal.Dtm.Commands;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class DA_TrimPopup : WizardScenarioModel
    {
        #region Private field area

        /// <summary>
        /// Set to true only by a zero response code for command 45 or 46 respectively, and cleared
        /// by SetCurrentLoop. They decide whether Next is available on the zero and gain slides.
        /// </summary>
        private bool _canGoNextZeroSetDone;
        private bool _canGoNextGainSetDone;

        private string _loopParamValue;
        private string _dacZeroParamValue;
        private string _dacGainParamValue;

        /// <summary>
        /// The loop command is shared by both loop slides. The zero and gain commands sit on each
        /// slide's Set button, while the *Done commands drive Next.
        /// </summary>
        private CommandHandler<object> _executeLoopCmd;
        private CommandHandler<object> _executeZeroCmd;
        private CommandHandler<object> _executeGainCmd;
        private CommandHandler<object> _setZeroDone;
        private CommandHandler<object> _setGainDone;

        /// <summary>
        /// Used both by FloatValidation and by Convert.ToSingle in AddSetFloatRequest, so a value
        /// is checked and parsed under the same culture.
        /// </summary>
        private CultureInfo cultureInfo;
        #endregion

        #region Public property area

        public string LoopParamValue
        {
            get { return _loopParamValue; }
            // CanExecuteChanged is raised after every assignment, even an unchanged one. The
            // matching command field must therefore exist before the first set; the constructor
            // creates each command before its Loaded handler can assign a value.
            set { this.SetProperty(ref _loopParamValue, value); _executeLoopCmd.RaiseCanExecuteChanged(); }
        }

        public string DacZeroParamValue
        {
            get { return _dacZeroParamValue; }
            set { this.SetProperty(ref _dacZeroParamValue, value); _executeZeroCmd.RaiseCanExecuteChanged(); }
        }

        public string DacGainParamValue
        {
            get { return _dacGainParamValue; }
            set { this.SetProperty(ref _dacGainParamValue, value); _executeGainCmd.RaiseCanExecuteChanged(); }
        }

        #endregion

        public DA_TrimPopup(WizardScenarios wizardScenarios)
		{
			Title = "DA_Trim";
			WizardScenarios = wizardScenarios;
            IDtmUiViewModel dtmVM = this.WizardScenarios.GetDtmUiViewModel();
            cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
            ((ICurrentCultureInfo)dtmVM).CurrentCultureChanged += (sender, e) =>
            {
                // The culture is refreshed before the fields are cleared, so the CanExecute checks
                // raised by clearing them already use the new culture.
                cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
                WizardScenarios.WizardPopupViewModel.ReloadValuesAfterCultureChanged();
                // Later parsing uses the new culture, so the entered values are cleared and must be
                // entered again in that culture's number format.
                LoopParamValue = "";
                DacZeroParamValue = "";
                DacGainParamValue = "";
            };
            {
                #region slide1
                StandardPopup loopSet1 = new StandardPopup();
                loopSet1.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet1.TextLine1, loopSet1, "DAC_Slide1_Line1"));
                loopSet1.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet1.TextLine1, loopSet1, "PressNextToStart"));
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet1,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    PreviousBtnVisible = Visibility.Hidden,
                    PreviousBtnEnabled = false,
                    NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
                    PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
                #region slide1.5
                StandardPopup loopSet15 = new StandardPopup();
                // Warning slide between the intro and the first loop command; it sends nothing.
                loopSet15.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet15.TextLine1, loopSet15, "WARN_LoopRemove"));
				Slides.Add(new WizardSlide()
				{
					Slide = loopSet15,
					NextBtnVisible = Visibility.Visible,
					NextBtnEnabled = true,
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
					PreviousBtn = new CommandHandler(this.WizardScenarios.GoToPrevious, true)
				});
                #endregion
                #region slide2
                StandardWriteParamPopup loopSet2 = new StandardWriteParamPopup();

                loopSet2.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet2.TextLine1, loopSet2, "DAC_Slide3"));
                loopSet2.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet2.TextLine1, loopSet2, "DAC_Slide3_Line1"));

                // Binds LoopParamValue per keystroke. Slide 4 binds the same property, so both
                // loop slides edit one shared value.
                Binding loopBinding = new Binding("LoopParamValue");
                loopBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                loopBinding.Source = this;
                loopBinding.Mode = BindingMode.TwoWay;

                loopSet2.TextBoxL1.SetBinding(TextBox.TextProperty, loopBinding);

                _executeLoopCmd = new CommandHandler<object>(SetCurrentLoop, LoopCanExecute);
                // Each time this slide raises Loaded, the shared loop value becomes "4"; slide 4
                // sets "20" the same way. Each slide therefore shows its own default even though
                // the value is shared.
                loopSet2.Loaded += (sender, e) =>
                {
                    this.LoopParamValue = "4";
                };

                // Next sends command 40 rather than advancing. The wizard moves on only when
                // ExecutionResponseAction receives code 0 for that command.
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet2,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
					NextBtn = _executeLoopCmd,
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
                #region slide3
                StandardWriteParamPopup loopSet3 = new StandardWriteParamPopup();
                loopSet3.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet3.TextLine1, loopSet3, "DAC_Slide4"));
                loopSet3.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet3.TextLine1, loopSet3, "DAC_Slide4_Line1"));

                Binding zeroBinding = new Binding("DacZeroParamValue");
                zeroBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                zeroBinding.Source = this;
                zeroBinding.Mode = BindingMode.TwoWay;
                loopSet3.TextBoxL1.SetBinding(TextBox.TextProperty, zeroBinding);
                // Set sends the zero value, and Next is a separate command gated by
                // _canGoNextZeroSetDone. The user can therefore press Set several times before
                // moving on, but cannot skip a successful set.
                loopSet3.SetBtn.Visibility = System.Windows.Visibility.Visible;
                _executeZeroCmd = new CommandHandler<object>(SetDacZero, ZeroCanExecute);
                loopSet3.SetBtn.Command = _executeZeroCmd;
                _setZeroDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNextZeroSetDone);
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet3,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
					NextBtn = _setZeroDone,
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
                #region slide4
                StandardWriteParamPopup loopSet4 = new StandardWriteParamPopup();
                loopSet4.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet4.TextLine1, loopSet4, "DAC_Slide5"));
				loopSet4.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet4.TextLine1, loopSet4, "DAC_Slide5_Line1"));

                Binding LoopBinding = new Binding("LoopParamValue");
                LoopBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                LoopBinding.Source = this;
                LoopBinding.Mode = BindingMode.TwoWay;

                loopSet4.TextBoxL1.SetBinding(TextBox.TextProperty, LoopBinding);

                loopSet4.Loaded += (sender, e) =>
                {
                    this.LoopParamValue = "20";
                }; 
          
                // Reuses _executeLoopCmd, so sending the second loop value also clears both Done
                // flags via SetCurrentLoop. Going back to the zero slide afterwards needs a new
                // successful zero set.
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet4,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
					NextBtn = _executeLoopCmd,
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
                #region slide5
                StandardWriteParamPopup loopSet5 = new StandardWriteParamPopup();
                loopSet5.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet5.TextLine1, loopSet5, "DAC_Slide6"));
                loopSet5.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet5.TextLine1, loopSet5, "DAC_Slide6_Line1"));

                Binding gainBinding = new Binding("DacGainParamValue");
                gainBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                gainBinding.Source = this;
                gainBinding.Mode = BindingMode.TwoWay;
                loopSet5.TextBoxL1.SetBinding(TextBox.TextProperty, gainBinding);
                // Same Set/Next split as the zero slide, using command 46 and
                // _canGoNextGainSetDone.
                loopSet5.SetBtn.Visibility = System.Windows.Visibility.Visible;
                _executeGainCmd = new CommandHandler<object>(SetDacGain, GainCanExecute);
                loopSet5.SetBtn.Command = _executeGainCmd;
                _setGainDone = new CommandHandler<object>(wizardScenarios.GoToNext, CanGoNextGainSetDone);
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet5,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
					NextBtn = _setGainDone,
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
                #region slide6
                StandardPopup loopSet6 = new StandardPopup();
                loopSet6.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(loopSet6.TextLine1, loopSet6, "DAC_Slide7_Line1"));
                // Final slide. Next is labelled Revert and runs Execute, which writes
                // FixedCurrentId and closes the wizard.
                Slides.Add(new WizardSlide()
                {
                    Slide = loopSet6,
                    NextBtnVisible = Visibility.Visible,
                    NextBtnEnabled = true,
                    NextBtnContent = "Revert",
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					NextBtn = new CommandHandler<object>(Execute),
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
                });
                #endregion
            }
		}

        private bool LoopCanExecute(object arg)
        {
            // The three CanExecute checks only ask FloatValidation about their own field under the
            // cached culture.
            return WizardScenarios.FloatValidation(LoopParamValue, cultureInfo);
        }

        private bool ZeroCanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(DacZeroParamValue, cultureInfo);
        }

        private bool GainCanExecute(object arg)
        {
            return WizardScenarios.FloatValidation(DacGainParamValue, cultureInfo);
        }

        private bool CanGoNextZeroSetDone(object arg)
        {
            return _canGoNextZeroSetDone;
        }

        private bool CanGoNextGainSetDone(object arg)
        {
            return _canGoNextGainSetDone;
        }

        /// <summary>
        /// Called for every queued set command. From then on, closing the popup runs Execute, so
        /// the close button does the same write-and-close as Revert.
        /// </summary>
        private void IsDirtyChangeCloseBtn()
        {
            WizardScenarios.WizardPopupViewModel.CloseBtnCommand = new CommandHandler(Execute, true);
        }

        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            // The previous response text and the busy indicator are cleared before the result is
            // inspected, whatever the outcome.
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
            // Only code 0 counts as success; null or any other value shows the translated text for
            // that command and code. For example, cmd 45 with code 0 sets the zero flag and
            // re-evaluates _setZeroDone, while cmd 40 with code 0 advances the wizard at once.
            if (code == 0)
            {
                switch (cmd)
                {
                    case 45: //dac zero
                        _canGoNextZeroSetDone = true;
                        _setZeroDone.RaiseCanExecuteChanged();
                        break;
                    case 46: //dac gain
                        _canGoNextGainSetDone = true;
                        _setGainDone.RaiseCanExecuteChanged();
                        break;
                    case 40: //Set loop current
                        WizardScenarios.GoToNext(null);
                        break;
                    default: break;
                }
            }
            else
            {
                WizardScenarios.WizardPopupViewModel.DeviceResponse = HartCommandExtensions.GetTranlatatedTextForResponseCode(cmd, code, ResoureceTranslator.GetGuiResourceProvider(""));
            }
        }

        private void SetDacZero(object arg)
        {
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            // The set command is queued before a read of CurrentLowerTrimPointId, so both go out
            // in one Execute call in that order.
            this.AddSetFloatRequest(requestMessages, DacZeroParamValue, 45);
            requestMessages.Add((DtmRequestMessage)new ReadParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                ParameterIds = (IList<string>)new List<string>()
        {
          Brasatra.MpcSpecific.Dtm.ParameterIds.CurrentLowerTrimPointId
        }
            });
            WizardScenarios.Execute(requestMessages);
        }

        private void SetDacGain(object arg)
        {
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            // Mirrors SetDacZero, with command 46 and a read of CurrentUpperTrimPointId.
            this.AddSetFloatRequest(requestMessages, DacGainParamValue, 46);
            requestMessages.Add((DtmRequestMessage)new ReadParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                ParameterIds = (IList<string>)new List<string>()
        {
          Brasatra.MpcSpecific.Dtm.ParameterIds.CurrentUpperTrimPointId
        }
            });
            WizardScenarios.Execute(requestMessages);
        }

        private void SetCurrentLoop(object arg)
        {
            // Both Done flags are cleared before a new loop value is sent. Next on the zero and
            // gain slides then needs a fresh successful set.
            this._canGoNextGainSetDone = false;
            this._canGoNextZeroSetDone = false;
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            this.AddSetFloatRequest(requestMessages, this.LoopParamValue, 40);
            WizardScenarios.Execute(requestMessages);
        }

        private void AddSetFloatRequest(FdtList<DtmRequestMessage> list, string Value, byte cmd)
        {
            // The busy indicator shown here is hidden again by ExecutionResponseAction when the
            // reply arrives.
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            var dataBuffer = new byte[Conversion.SizeFloat];
            // The text is converted under the cached culture to a single-precision value and
            // written at offset 0 of a Conversion.SizeFloat-byte buffer; e.g. "4" becomes 4.0f.
            // Text the culture cannot parse throws here, before any request is added to the list.
            Conversion.SetFloat(Convert.ToSingle(Value, cultureInfo), dataBuffer, 0);
            this.IsDirtyChangeCloseBtn();
            ExecuteCommandRequest msg = new ExecuteCommandRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = this.WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = cmd,
                DisplayAlarm = false,
                CommunicationData = dataBuffer,
                NewValue = Value
            };
            list.Add((DtmRequestMessage)msg);
        }

        /// <summary>
        /// Parameterless overload for the non-generic CommandHandler that IsDirtyChangeCloseBtn
        /// installs on the close button.
        /// </summary>
        private void Execute()
        {
            this.Execute((object)null);
        }

        private void Execute(object arg)
        {
            FdtList<DtmRequestMessage> requestMessages = new FdtList<DtmRequestMessage>();
            WriteParametersRequest msg = new WriteParametersRequest(this.WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PageId = nameof(DA_TrimPopup)
            };
            // A single write of "0" to FixedCurrentId, tagged with this page's name, followed by
            // closing the wizard. The Revert button and the rerouted close button both take this
            // path.
            msg.ParameterChangeDesc.Add(new ParameterDescription(Brasatra.HartUniversal.Dtm.ParameterIds.FixedCurrentId, "0", null));
            requestMessages.Add((DtmRequestMessage)msg);
            this.WizardScenarios.ExecuteAndClose(requestMessages);
        }
    }
}
