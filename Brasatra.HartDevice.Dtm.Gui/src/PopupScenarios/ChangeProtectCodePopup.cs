/*
 * Builds a two-slide wizard that sends a device command carrying an old and a new four-byte code:
 * an intro slide, then a slide with two hex-filtered text boxes bound two-way to EnterOldCode and
 * EnterNewCode. Each edit passes through WizardScenarios.ReturnValidatedCode and makes the Execute
 * button re-check EnterCodeCanExecute, which requires both codes to pass SecureCodeValidation.
 * Execute parses the dash-separated hex groups into an eight-byte payload, old code first, and
 * hands one request to WizardScenarios, which sends it and closes the popup. The culture used for
 * validation is read from the DTM view model and refreshed through its change event.
 */
using System;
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

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    public class ChangeProtectCodePopup : WizardScenarioModel
    {
        #region Private field area

        /// <summary>
        /// Eight-byte payload rebuilt on every Execute run: old code in bytes 0–3, new code in
        /// bytes 4–7.
        /// </summary>
        private byte[] CommunicationData;

        /// <summary>
        /// Next command of the code-entry slide. It is created in the constructor before anything
        /// assigns a code, because both setters call RaiseCanExecuteChanged on it.
        /// </summary>
        private CommandHandler<object> _executeEnterCodeCmd;

        private string _enterOldCode;
        private string _enterNewCode;
        private CultureInfo cultureInfo;
        #endregion
        #region Public property area

        public string EnterOldCode
        {
            get
            {
                return this._enterOldCode;
            }
            set
            {
                if (this._enterOldCode != value)
                {
                    // The stored value is whatever ReturnValidatedCode returns, given both the
                    // incoming text and the current one. The Execute button is then told to
                    // re-evaluate so its state follows every edit.
                    this._enterOldCode = WizardScenarios.ReturnValidatedCode(value, this._enterOldCode);
                    this.OnPropertyChanged("EnterOldCode");
                    this._executeEnterCodeCmd.RaiseCanExecuteChanged();
                }
            }
        }

        public string EnterNewCode
        {
            get
            {
                return this._enterNewCode;
            }
            set
            {
                if (this._enterNewCode != value)
                {
                    // Handled the same way as EnterOldCode, so a change to either code
                    // re-evaluates the same command.
                    this._enterNewCode = WizardScenarios.ReturnValidatedCode(value, this._enterNewCode);
                    this.OnPropertyChanged("EnterNewCode");
                    this._executeEnterCodeCmd.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        public ChangeProtectCodePopup(WizardScenarios wizardScenarios)
		{
			Title = "ChangeProtectCode";
			WizardScenarios = wizardScenarios;
            IDtmUiViewModel dtmVM = this.WizardScenarios.GetDtmUiViewModel();
            // Culture is cached because EnterCodeCanExecute validates with it. The handler below
            // replaces it whenever the view model's culture changes.
            cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
            ((ICurrentCultureInfo)dtmVM).CurrentCultureChanged += (sender, e) =>
            {
                cultureInfo = ((ICurrentCultureInfo)dtmVM).CurrentCulture;
                UpdateTranslation(dtmVM);
            };
			{
				#region slide1
				StandardPopup codeSet1 = new StandardPopup();
                codeSet1.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(codeSet1.TextLine1, codeSet1, "ChangeProtect_Slide1_Line1"));
				codeSet1.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(codeSet1.TextLine1, codeSet1, "PressNextToStart"));
				Slides.Add(new WizardSlide()
				{
					Slide = codeSet1,
					NextBtnVisible = Visibility.Visible,
					NextBtnEnabled = true,
					PreviousBtnVisible = Visibility.Hidden,
					PreviousBtnEnabled = false,
					NextBtn = new CommandHandler<object>(wizardScenarios.GoToNext),
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
				});
				#endregion
				#region slide2
				StandardWriteParamPopup codeSet2 = new StandardWriteParamPopup();
				codeSet2.TextBlock.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(codeSet2.TextLine1, codeSet2, "ChangeProtect_Slide2"));
				codeSet2.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(codeSet2.TextLine1, codeSet2, "ChangeProtect_Slide2_Line1"));
				codeSet2.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(codeSet2.TextLine1, codeSet2, "ChangeProtect_Slide2_Line2"));
				codeSet2.TextLine2.Visibility = Visibility.Visible;
				codeSet2.TextBoxL2.Visibility = Visibility.Visible;

				// UpdateSourceTrigger.PropertyChanged pushes each keystroke into EnterOldCode, so
				// validation and the Execute button update while typing rather than on focus loss.
				Binding textLabelBinding1 = new Binding("EnterOldCode");
				textLabelBinding1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				textLabelBinding1.Source = this;
				textLabelBinding1.Mode = BindingMode.TwoWay;

				codeSet2.TextBoxL1.SetBinding(TextBox.TextProperty, textLabelBinding1);
                // Both boxes pass typed characters through WizardScenarios.HexPreviewTextInput
                // before they reach the binding.
                codeSet2.TextBoxL1.PreviewTextInput += WizardScenarios.HexPreviewTextInput;

                Binding textLabelBinding2 = new Binding("EnterNewCode");
                textLabelBinding2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                textLabelBinding2.Source = this;
                textLabelBinding2.Mode = BindingMode.TwoWay;

                codeSet2.TextBoxL2.SetBinding(TextBox.TextProperty, textLabelBinding2);
                codeSet2.TextBoxL2.PreviewTextInput += WizardScenarios.HexPreviewTextInput;

                _executeEnterCodeCmd = new CommandHandler<object>(Execute, EnterCodeCanExecute);

                // Whenever this slide raises Loaded, both codes are reset to four zero groups,
                // discarding earlier entries.
                codeSet2.Loaded += (sender, e) =>
                {
                    this.EnterOldCode = "00-00-00-00";
                    this.EnterNewCode = "00-00-00-00";
                };

				// Next is labelled Execute and runs _executeEnterCodeCmd instead of moving to
				// another slide.
				Slides.Add(new WizardSlide()
				{
					Slide = codeSet2,
					NextBtnVisible = Visibility.Visible,
					NextBtnEnabled = true,
					NextBtnContent = "Execute",
					PreviousBtnVisible = Visibility.Visible,
					PreviousBtnEnabled = true,
					NextBtn = _executeEnterCodeCmd,
					PreviousBtn = new CommandHandler(wizardScenarios.GoToPrevious, true)
				});
				#endregion
			}
		}

        private void UpdateTranslation(IDtmUiViewModel dtmVM)
        {
        }

        private bool EnterCodeCanExecute(object arg)
        {
            // Both codes must pass SecureCodeValidation under the cached culture. A single failing
            // code makes the command unavailable.
            return WizardScenarios.SecureCodeValidation(EnterOldCode, cultureInfo) && WizardScenarios.SecureCodeValidation(EnterNewCode, cultureInfo);
        }

        private void Execute(object arg)
        {
            // Each group between dashes is parsed as hex into one byte, e.g. "12-AB-00-FF" gives
            // 0x12, 0xAB, 0x00, 0xFF. Fewer than four groups leave the trailing bytes zero. A
            // fifth group or a non-hex group throws, and the empty catch then ends the method
            // without sending anything.
            string[] enterOld = EnterOldCode.Split('-');
            string[] enterNew = EnterNewCode.Split('-');
            byte[] o_1 = new byte[4];
            byte[] n_1 = new byte[4];

            try
            {
                int i = 0;
                foreach (string x in enterOld)
                {
                    o_1[i] = byte.Parse(x, System.Globalization.NumberStyles.HexNumber);
                    i++;
                }
                i = 0;
                foreach (string x in enterNew)
                {
                    n_1[i] = byte.Parse(x, System.Globalization.NumberStyles.HexNumber);
                    i++;
                }

                CommunicationData = new byte[] { o_1[0], o_1[1], o_1[2], o_1[3],  n_1[0], n_1[1], n_1[2], n_1[3] };

                FdtList<DtmRequestMessage> requests = new FdtList<DtmRequestMessage>();
                // One ExecuteCommandRequest with command id 0xF6 carries the payload. NewValue
                // gets a fixed asterisk pattern, so neither entered code is passed in it.
                requests.Add(new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
                {
                    ParameterIds = { "" },
                    PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                    CommandId = 0xF6,
                    CommunicationData = CommunicationData,
                    NewValue = "**-**-**-**",
                });

                // Sending and closing happen in one call, so nothing in this wizard runs after
                // Execute.
                WizardScenarios.ExecuteAndClose(requests);
            }
            catch { }
        }
    }
}
