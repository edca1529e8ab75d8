using System;
using System.Collections.Generic;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Reporting;
using SydaRio.DtmManager;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.ParameterExposure.Reporting;
using SydaRio.DtmManager.Reporting;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    /// <summary>
    /// The parameter reporting functionality of the device information tool.
    /// </summary>
    public class Reporting: ReportingBase
    {
        #region constructors and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Reporting"/> class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public Reporting(DeviceModelBase deviceModel) : base(deviceModel, DtmOperationExecutionType.Unknown)   { }

        #endregion

        #region methods

        /// <summary>
        /// The method initializes the definitions for each report to be generated, including both parameter groups and parameters.
        /// </summary>
        protected override void InitializeReportInfo()
        {
            //Offline Parameters Report
            int reportId = 1;
            // Offline gets id 1 and online id 2, since reportId is incremented only between the
            // two calls.
            int linkedFunctionId = (int)LinkedFunctions.OfflineParameters;
            CreateExecuteReport(DeviceModel.OfflineDataset, linkedFunctionId, false, reportId);
            //Online Parameters Report
            reportId++;
            linkedFunctionId = (int)LinkedFunctions.OnlineParameters;
            // Only this report is flagged as containing online data.
            CreateExecuteReport(DeviceModel.OnlineDataset, linkedFunctionId, true, reportId);
        }

        /// <summary>
        /// Creates the execute report.
        /// </summary>
        /// <param name="parameterModel">The parameter model.</param>
        /// <param name="linkedFunctionId">The linked function id.</param>
        /// <param name="containsOnlineData">if set to <c>true</c> [contains online data].</param>
        /// <param name="reportId">The report id.</param>
        private void CreateExecuteReport(ParameterModelCore parameterModel, int linkedFunctionId, bool containsOnlineData, int reportId)
        {

            // Any function id other than OnlineParameters falls back to the offline texts.
            string reportInfo = linkedFunctionId == (int)LinkedFunctions.OnlineParameters ? "Online parameters" : "Offline parameters";
            string reportDescription = linkedFunctionId == (int)LinkedFunctions.OnlineParameters ? "Online parameters report" : "Offline parameters report";
            // The report is given the result of CreateWorkingCopy, not the passed parameterModel
            // itself.
            ExecutableReportInfo executableReportInfo = new ExecutableReportInfo(reportId, C(reportInfo), containsOnlineData, parameterModel.CreateWorkingCopy());
            executableReportInfo.LinkedFunctionId = linkedFunctionId;
            executableReportInfo.DescriptionToken = C(reportDescription);
            IEnumerable<PageParametersGroupInfo> groups = CreateUiLayout(reportId);
            // CreateUiLayout returns an empty list, so this loop adds no page groups; the null
            // check only matters if that changes.
            if (groups != null)
            {
                foreach (PageParametersGroupInfo group in groups)
                {
                    executableReportInfo.AddPageParametersGroupInfo(group);
                }
            }
            // Columns are added in this order: Parameter, Value, Unit.
            executableReportInfo.AddColumn(2, T("Parameter"));
            executableReportInfo.AddColumn(17, T("Value"));
            executableReportInfo.AddColumn(3, T("Unit"));
            AddExecutableReport(null, executableReportInfo);
        }

        /// <summary>
        /// Creates the ui layout for passed report id. 
        /// </summary>
        /// <param name="reportId">The report id.</param>
        /// <returns>pageParametersGroups.</returns>
        private IEnumerable<PageParametersGroupInfo> CreateUiLayout(int reportId)
        {
            // Returns an empty, non-null list for every reportId.
            List<PageParametersGroupInfo> pageParametersGroups = new List<PageParametersGroupInfo>();

            return pageParametersGroups;
        }

        /// <summary>
        /// Creates the parameter property mapper.
        /// </summary>
        /// <returns>A instance of <see cref="IParameterPropertyMapper"/>.</returns>
        protected override IParameterPropertyMapper CreateParameterPropertyMapper()
        {
            return new DefaultParameterPropertyMapper(DeviceModel.ResourceProvider, DeviceModel.CurrentCulture);
        }

        /// <summary>
        /// Does the generate report.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="reportId">The report id.</param>
        /// <param name="directoryPath">The directory path.</param>
        /// <param name="cancel">The cancel.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="asyncState">The async state.</param>
        protected override void GenerateReport(
            ManualDtmOperation<string> operation,
            int reportId,
            Uri directoryPath,
            DtmOperationCancellationToken cancel,
            Fdt.ProgressCallback progress,
            object asyncState)
        {
            base.GenerateReport(operation, reportId, directoryPath, cancel, progress, asyncState);
        }

        #endregion
    }
}
