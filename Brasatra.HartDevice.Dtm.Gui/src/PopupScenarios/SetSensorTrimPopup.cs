using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using Brasatra.HartDevice.Dtm.Shared;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartUniversal.Dtm.Commands;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Gui.Controls.PopupControls;
using Brasatra.SharedLib.Dtm.PopupScenarios;
using Fdt;
using Fdt.Dtm;
using MptParameterIds = Brasatra.MptSpecific.Dtm.ParameterIds;

namespace Brasatra.HartDevice.Dtm.Gui.PopupScenarios
{
    /// <summary>
    /// Sensor trim of one input of a temperature transmitter. Its parameters are the primary
    /// variable and the lower and upper trim point of the input (input 2 when they are the input 2
    /// ids). The popup reads the input's trim points (command 80) for their unit; then, for the
    /// lower and the upper trim point, the user applies the reference to the sensor, enters its
    /// value and confirms the applied reference in a <see cref="SensorUserDialog"/>; the point is
    /// written (command 82) and its parameter read again.
    /// </summary>
    public class SetSensorTrimPopup : HartWizardScenarioModel
    {
        #region Fields

        /// <summary>Read device variable trim points.</summary>
        private const byte ReadTrimPointsCommand = 80;

        /// <summary>Write device variable trim point.</summary>
        private const byte WriteTrimPointCommand = 82;

        /// <summary>The device variable of the input: 0 input 1, 1 input 2.</summary>
        private readonly byte _input;
        private readonly List<CommandHandler<object>> _setCommands = new List<CommandHandler<object>>();
        private readonly List<CommandHandler<object>> _nextCommands = new List<CommandHandler<object>>();
        private byte _unit;
        private bool _unitRead;
        private bool _canGoNext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetSensorTrimPopup"/> class.
        /// </summary>
        /// <param name="wizardScenarios">The wizard scenarios.</param>
        public SetSensorTrimPopup(WizardScenarios wizardScenarios) : base(wizardScenarios, "SetSensorTrim")
        {
            List<string> parameterIds = wizardScenarios.WizardPopupViewModel.ParameterIds;
            _input = (byte)(parameterIds[1] == MptParameterIds.SensorLowerTrimPointInput2Id ? 1 : 0);

            var intro = new StandardPopup();
            intro.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(intro.TextLine1, intro, Title + "_Slide1_Line1"));
            intro.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(intro.TextLine2, intro, "PressNextToStart"));
            // The unit of the trim points is read once, when the popup opens.
            intro.Loaded += (sender, e) =>
            {
                if (!_unitRead)
                {
                    WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
                    WizardScenarios.Execute(new FdtList<DtmRequestMessage> { CommandRequest(ReadTrimPointsCommand, new[] { _input }, null, false) });
                }
            };
            AddSlide(intro, new CommandHandler<object>(wizardScenarios.GoToNext), null);

            AddTrimSlide(1, parameterIds[1], "_Lower");
            AddTrimSlide(2, parameterIds[2], "_Upper");

            var done = new StandardPopup();
            done.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(done.TextLine1, done, Title + "_Slide4_Line1"));
            AddSlide(done, new CommandHandler<object>(arg => WizardScenarios.ExecuteAndClose(new FdtList<DtmRequestMessage>())), "Done");
        }

        #endregion

        #region Overrides

        protected override void OnParamValueChanged()
        {
            _setCommands.ForEach(command => command.RaiseCanExecuteChanged());
        }

        public override void ExecutionResponseAction(int cmd, int? code, byte[] resposneBuffer)
        {
            WizardScenarios.WizardPopupViewModel.DeviceResponse = "";
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Collapsed;
            if (code != (int)ResponseCode.Success)
            {
                WizardScenarios.WizardPopupViewModel.DeviceResponse = cmd.GetTranlatatedTextForResponseCode(code, ResoureceTranslator.GetGuiResourceProvider());
            }
            else if (cmd == ReadTrimPointsCommand && resposneBuffer.Length > 1)
            {
                // Answer: device variable, unit, lower and upper trim point.
                _unit = resposneBuffer[1];
                _unitRead = true;
                _setCommands.ForEach(command => command.RaiseCanExecuteChanged());
            }
            else if (cmd == WriteTrimPointCommand)
            {
                _canGoNext = true;
                _nextCommands.ForEach(command => command.RaiseCanExecuteChanged());
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the slide of one trim point: the primary variable read from the device, the
        /// reference value to enter and Set, which writes it. Next opens after a successful write.
        /// </summary>
        private void AddTrimSlide(byte trimPoint, string parameterId, string token)
        {
            var slide = new StandardReadWriteParamPopup();
            slide.TextLine1.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine1, slide, Title + token));
            slide.TextBoxL1.SetBinding(TextBox.TextProperty, WizardScenarios.GetBindingOnlineParameter1Value());
            slide.TextLine2.SetBinding(TextBlock.TextProperty, GenerateTranslationBindingSource(slide.TextLine2, slide, "SetMeasuredValue"));
            slide.TextBoxL2.SetBinding(TextBox.TextProperty, ParamValueBinding());
            slide.SetBtn.Visibility = Visibility.Visible;
            var setCommand = new CommandHandler<object>(arg => WriteTrimPoint(trimPoint, parameterId, token), arg => _unitRead && WizardScenarios.FloatValidation(ParamValue, CultureInfo));
            slide.SetBtn.Command = setCommand;
            _setCommands.Add(setCommand);
            slide.Loaded += (sender, e) =>
            {
                slide.TextLine1Unit.Text = WizardScenarios.GetOnlineParameter1Unit();
                slide.TextLine2Unit.Text = WizardScenarios.GetOnlineParameter1Unit();
                ParamValue = "";
                _canGoNext = false;
                _nextCommands.ForEach(command => command.RaiseCanExecuteChanged());
            };

            var nextCommand = new CommandHandler<object>(WizardScenarios.GoToNext, arg => _canGoNext);
            _nextCommands.Add(nextCommand);
            AddSlide(slide, nextCommand, null);
        }

        /// <summary>
        /// Asks the user to confirm the applied reference, then writes the trim point and reads its
        /// parameter again.
        /// </summary>
        private void WriteTrimPoint(byte trimPoint, string parameterId, string token)
        {
            var dialog = new SensorUserDialog { Title = Translate(Title) };
            dialog.InstructionMask.Content = Translate(Title + token);
            dialog.InstructionText.Text = Translate(Title + "_Instruction");
            dialog.InstructionButton.Content = Translate("Execute");
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // Device variable, trim point (1 lower, 2 upper), unit, value.
            var data = new byte[3 + Conversion.SizeFloat];
            data[0] = _input;
            data[1] = trimPoint;
            data[2] = _unit;
            Conversion.SetFloat(Convert.ToSingle(ParamValue, CultureInfo), data, 3);

            var readParameter = new ReadParametersRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId());
            readParameter.ParameterIds.Add(parameterId);
            WizardScenarios.WizardPopupViewModel.InProgress = Visibility.Visible;
            WizardScenarios.Execute(new FdtList<DtmRequestMessage> { CommandRequest(WriteTrimPointCommand, data, parameterId, true), readParameter });
        }

        private ExecuteCommandRequest CommandRequest(byte command, byte[] data, string parameterId, bool displayLog)
        {
            var request = new ExecuteCommandRequest(WizardScenarios.WizardPopupViewModel.GetCustomPageInvokeId())
            {
                PopupTitleToken = WizardScenarios.WizardPopupViewModel.PopupTitleToken,
                CommandId = command,
                CommunicationData = data,
                DisplayLog = displayLog,
                ActionTokenName = Title,
                NewValue = displayLog ? ParamValue : null
            };
            if (parameterId != null)
            {
                request.ParameterIds.Add(parameterId);
            }

            return request;
        }

        #endregion
    }
}
