using System;
using System.Collections.ObjectModel;
using Brasatra.HartUniversal.Dtm;
using Brasatra.SharedLib.Dtm;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt;
using Fdt.Dtm;
using Microsoft.Win32;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Chart page: the trend of the primary variable (series 0) and the loop current (series 1).
    /// It loads the stored points once per load, then every 2 s reads both values from the device
    /// and asks for the new points.
    /// </summary>
    public class ChartPageViewModel : HartPageViewModel
    {
        public ChartPageViewModel() : base(2000)
        {
            ExportCommand = new CommandHandler(ExportDataRequest, true);
        }

        public TextBoxControlViewModel PrimaryVariable => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableId);

        public TextBoxControlViewModel PrimaryVariableLoopCurrent => GetControlById<TextBoxControlViewModel>(ParameterIds.PrimaryVariableLoopCurrentId);

        /// <summary>
        /// The points of the primary variable.
        /// </summary>
        public Collection<MeasureModel> PrimaryVariableSeries { get; } = new Collection<MeasureModel>();

        /// <summary>
        /// The points of the loop current.
        /// </summary>
        public Collection<MeasureModel> LoopCurrentSeries { get; } = new Collection<MeasureModel>();

        public CommandHandler ExportCommand { get; }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            // Points from an earlier visit are dropped; the stored ones come again.
            PrimaryVariableSeries.Clear();
            LoopCurrentSeries.Clear();
            SendCancellableRequestMessages(new FdtList<DtmRequestMessage> { new GetHistoricalChartDataRequest(GetInvokeId()) });
        }

        protected override void CreateControlData()
        {
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrimaryVariableId, TextBoxType.Float));
            ControlData.Add(new TextBoxControlViewModel(ParameterIds.PrimaryVariableLoopCurrentId, TextBoxType.Float));
        }

        protected override void OnCyclicRead()
        {
            SendCancellableRequestMessages(new FdtList<DtmRequestMessage> { new GetChartDataRequest(GetInvokeId()) });
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is GetChartDataResponse response)
                {
                    foreach (MeasureModel point in response.ChartData)
                    {
                        (point.Id == 0 ? PrimaryVariableSeries : LoopCurrentSeries).Add(point);
                    }

                    OnPropertyChanged(nameof(PrimaryVariableSeries));
                    OnPropertyChanged(nameof(LoopCurrentSeries));
                    return;
                }
            }
            catch (Exception exception)
            {
                LogException("ProcessMessages", exception);
            }

            base.ProcessMessage(dtmResponseMessage);
        }

        /// <summary>
        /// Nothing is sent if the dialog is cancelled; the DTM writes the file.
        /// </summary>
        private void ExportDataRequest()
        {
            var saveFileDialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv" };
            if (saveFileDialog.ShowDialog() == true)
            {
                SendCancellableRequestMessages(new FdtList<DtmRequestMessage> { new ExportChartDataRequest(GetInvokeId()) { FileName = saveFileDialog.FileName } });
            }
        }
    }
}
