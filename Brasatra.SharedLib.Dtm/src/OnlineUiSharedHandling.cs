using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Brasatra.SharedLib.Dtm.DtmUiMessage;
using Brasatra.SharedLib.Dtm.Shared.DtmUiMessage;
using Fdt.Dtm;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;

namespace Brasatra.SharedLib.Dtm
{
    /// <summary>
    /// The part of the online UI message handling that the Modbus and the HART DTM share: user
    /// preferences, chart samples, the user change log and the apply of changes with its log
    /// entries. Each online message handler keeps one instance.
    /// </summary>
    public class OnlineUiSharedHandling
    {
        #region Fields
        private readonly DeviceModelBase _deviceModel;
        private readonly List<MeasureModel> _historicalChartData = new List<MeasureModel>();
        private readonly List<ParamChangeLogModel> _paramChangeLogsArray = new List<ParamChangeLogModel>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance for the device model of a DTM.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public OnlineUiSharedHandling(DeviceModelBase deviceModel)
        {
            _deviceModel = deviceModel;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets every chart sample stored so far (the history that the export and historical
        /// requests read).
        /// </summary>
        public List<MeasureModel> HistoricalChartData
        {
            get { return _historicalChartData; }
        }

        /// <summary>
        /// Gets the user change log.
        /// </summary>
        public List<ParamChangeLogModel> ParamChangeLogs
        {
            get { return _paramChangeLogsArray; }
        }
        #endregion

        #region DtmRequestHandlers
        /// <summary>
        /// Saves the user preferences.
        /// </summary>
        public SavePreferencesResponse HandleSavePreferencesRequest(SavePreferencesRequest request)
        {
            XmlOperations xmlOperations = new XmlOperations();
            xmlOperations.SavePreferences();
            return new SavePreferencesResponse();
        }

        /// <summary>
        /// Adds one sample of each chart series to <paramref name="chartData"/> and to the
        /// history: the parameter's value, or NaN for an empty-sample request.
        /// </summary>
        /// <param name="chartData">The samples to answer with.</param>
        /// <param name="request">The chart request.</param>
        /// <param name="series">The chart id and the float online parameter of each series.</param>
        public DtmResponseMessage HandleGetChartDataRequest(List<MeasureModel> chartData, DtmRequestMessage request, Tuple<int, string>[] series)
        {
            // When an empty-sample request arrives and the last stored point is already NaN, it is
            // removed first so repeated gaps do not pile up NaN points; this only runs when more
            // than two points are stored.
            if (_historicalChartData.Count > 2 && request is SetEmptyChartDataRequest)
                if (double.IsNaN(_historicalChartData.LastOrDefault().Value) && request is SetEmptyChartDataRequest)
                    _historicalChartData.RemoveRange(_historicalChartData.Count - 1, 1);

            foreach (var item in series)
            {
                var param = _deviceModel.OnlineDataset.ParameterAccess.GetParameter(item.Item2) as FloatOnlineParameter;

                if (param != null)
                {
                    MeasureModel measureItem;
                    // An empty-sample request stores NaN at the current time, giving a gap in the
                    // plotted line rather than a false reading.
                    if (request is SetEmptyChartDataRequest)
                    {
                        measureItem = new MeasureModel() { DateTime = DateTime.Now, Value = double.NaN, Id = item.Item1 };
                    }
                    else
                    {
                        measureItem = new MeasureModel() { DateTime = DateTime.Now, Value = param.Value, Id = item.Item1 };
                    }
                    chartData.Add(measureItem);
                    // Every sample, real or NaN, is also kept in the history that the export and
                    // historical requests read.
                    _historicalChartData.Add(measureItem);
                }
            }
            return new GetChartDataResponse() { ChartData = chartData };
        }

        /// <summary>
        /// Returns the log records after the number the UI already has.
        /// </summary>
        public DtmResponseMessage HandleGetUserLogsRequest(GetUserLogsRequest req)
        {
            GetUserLogsResponse outgoingResponse = new GetUserLogsResponse();
            // The UI passes how many log records it already has; only newer ones are returned, and
            // nothing is returned if it has as many or more.
            if (_paramChangeLogsArray.Count - req.CurrentNumberOfRecords > 0)
            {
                outgoingResponse.NewRecords = _paramChangeLogsArray.GetRange(req.CurrentNumberOfRecords, _paramChangeLogsArray.Count - req.CurrentNumberOfRecords);
            }
            return outgoingResponse;
        }

        /// <summary>
        /// Writes the user change log to a semicolon-separated file, one row per record.
        /// </summary>
        public DtmResponseMessage HandleExportUserChangesRequest(ExportUserChangesRequest request)
        {
            var text = new StringBuilder("Time;Parameter;New value;Old value;Error;Error info" + Environment.NewLine);
            foreach (ParamChangeLogModel log in _paramChangeLogsArray)
            {
                text.AppendLine(string.Join(";", log.Time.ToString(CultureInfo.CurrentCulture), log.ParamIdToken, log.NewValue, log.OldValue, log.ErrorInfoToken, log.ErrorInfo));
            }

            File.WriteAllText(request.FileName, text.ToString());
            return new ExportUserChangesResponse();
        }

        /// <summary>
        /// Handles an apply/undo-changes request from the DTM UI: logs each dirty parameter, lets
        /// the handler's base apply or undo, then adds the logs with the write's error info.
        /// </summary>
        /// <param name="applyChangesRequest">The request.</param>
        /// <param name="operationMode">The operation mode of the handler.</param>
        /// <param name="getWorkingCopy">Gets the working copy of a registered page, or null.</param>
        /// <param name="getAllWorkingCopies">Gets the working copies of all registered pages.</param>
        /// <param name="applyInBase">Runs the base handler's apply or undo.</param>
        /// <returns>An apply-changes response, or an error response if the page is not registered.</returns>
        public DtmResponseMessage HandleApplyChangesRequest(ApplyChangesRequest applyChangesRequest, OperationMode operationMode,
            Func<string, IWorkingCopy> getWorkingCopy, Func<IEnumerable<IWorkingCopy>> getAllWorkingCopies, Action applyInBase)
        {
            List<IWorkingCopy> list = new List<IWorkingCopy>();
            List<ParamChangeLogModel> paramLogs = new List<ParamChangeLogModel>();
            // In single-parameter online mode only the requesting page is applied; otherwise all
            // registered working copies are.
            if (operationMode == OperationMode.SingleParameterBasedOnline)
            {
                IWorkingCopy model = getWorkingCopy(applyChangesRequest.PageId);
                if (model == null)
                {
                    return new ErrorResponse(string.Format(CultureInfo.InvariantCulture, "A page with id {0} has not been registered.", new object[] { applyChangesRequest.PageId }));
                }
                list.Add(model);
            }
            else
            {
                list.AddRange(getAllWorkingCopies());
            }
            foreach (IWorkingCopy workingCopy in list)
            {
                if (applyChangesRequest.Apply)
                {
                    List<string> catchItemsLogger = new List<string>();
                    foreach (var item in workingCopy.ParameterAccess.AllParameters)
                    {
                        // Results are discarded; these reads appear to touch properties before the
                        // dirty check.
                        item.TryGetValue<bool>(29, true);
                        item.TryGetValue<bool>(5, true);
                        // Only dirty parameters get a change log entry, built before the base
                        // apply writes them.
                        if (item.IsDirty)
                        {
                            ParamChangeLogModel newLog = new ParamChangeLogModel(item);
                            catchItemsLogger.Add(item.Id);

                            if (item.HasProperty(17))
                            {
                                IParameter onlineParam = _deviceModel.OnlineDataset.ParameterAccess.GetParameter(item.Id);

                                if (item is EnumerationOnlineParameter)
                                {
                                    EnumerationOnlineParameter enumParam = item as EnumerationOnlineParameter;
                                    List<EnumerationEntry> enumEntries = ((EnumerationTypeParameter)enumParam).Entries.Cast<EnumerationEntry>().ToList();

                                    // Enumeration values are logged by translated caption: new
                                    // value from the working copy, old value from the online
                                    // dataset's property 17.
                                    newLog.NewValue = _deviceModel.ResourceProvider.TranslateToken(enumEntries.FirstOrDefault(item2 => item2.Value == enumParam.Value).Caption);

                                    newLog.OldValue = _deviceModel.ResourceProvider.TranslateToken(enumEntries.FirstOrDefault(item2 => item2.Value
                                        == onlineParam.GetProperty<int>(17)).Caption);
                                }
                                else
                                {
                                    newLog.NewValue = item.GetProperty<string>((ushort)17);
                                    newLog.OldValue = onlineParam.GetProperty<string>((ushort)17);
                                }
                            }
                            paramLogs.Add(newLog);
                        }
                    }
                }
                else
                {
                    workingCopy.UndoChanges();
                }
            }

            // The base class does the actual apply or undo; error info is read only afterwards so
            // it reflects the write result. The base response is not returned.
            applyInBase();
            UpdateUserLogWithErrorInfo(paramLogs);
            return new ApplyChangesResponse() { Apply = applyChangesRequest.Apply };
        }

        /// <summary>
        /// Updates the log/logs with errorInfo, fetched from the current dataset.
        /// </summary>
        public void UpdateUserLogWithErrorInfo(List<ParamChangeLogModel> ParamChangesLogs)
        {
            foreach (var paramLog in ParamChangesLogs)
            {
                // Property 14 of the online parameter is read as the error text after the write.
                var param = _deviceModel.OnlineDataset.ParameterAccess.GetParameter(paramLog.ParamIdToken);
                paramLog.ErrorInfo = param.GetProperty<string>((ushort)14);
                _paramChangeLogsArray.Add(paramLog);
            }
        }
        #endregion
    }
}
