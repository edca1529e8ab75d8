// Stand-in for the DTM framework's parameter reporting (SydaRio.DtmManager.ParameterExposure.Reporting), written from its callers.
//
// Entry points for the frame (names chosen here): ReportingBase.GetReportInfo(),
// ReportingBase.BeginGenerateReport(reportId, directoryPath, callback, progress, asyncState) / EndGenerateReport(asyncResult) -> file path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.ParameterExposure.Reporting
{
    /// <summary>Reads report cells (parameter properties) as text.</summary>
    public interface IParameterPropertyMapper
    {
        /// <summary>The text of property <paramref name="propertyId"/> of <paramref name="parameter"/>; empty if it has none.</summary>
        string GetPropertyText(IParameter parameter, int propertyId);

        /// <summary>The text of a token (column headers, report names).</summary>
        string GetText(ResourceToken token);
    }

    /// <summary>The default report cell reader: tokens translated by the resource provider, values formatted in the culture.</summary>
    public class DefaultParameterPropertyMapper : IParameterPropertyMapper
    {
        private readonly IResourceProvider _provider;
        private readonly CultureInfo _culture;

        /// <summary>Initializes a new instance.</summary>
        public DefaultParameterPropertyMapper(IResourceProvider provider, CultureInfo culture)
        {
            _provider = provider;
            _culture = culture ?? CultureInfo.InvariantCulture;
        }

        /// <inheritdoc />
        public string GetText(ResourceToken token)
        {
            if (token == null)
            {
                return string.Empty;
            }
            return _provider != null ? _provider.TranslateToken(token, _culture) : token.ToString();
        }

        /// <inheritdoc />
        public string GetPropertyText(IParameter parameter, int propertyId)
        {
            var id = (ushort)propertyId;
            if (parameter == null || !parameter.HasProperty(id))
            {
                return string.Empty;
            }
            object value = parameter.GetProperty<object>(id);
            if (id == ParameterBase.ValuePropertyId && parameter is EnumerationTypeParameter enumeration)
            {
                EnumerationEntry entry = enumeration.Entries.OfType<EnumerationEntry>().FirstOrDefault(e => Equals(e.Value, value));
                if (entry != null)
                {
                    return GetText(entry.Caption);
                }
            }
            if (value is ResourceToken token)
            {
                return GetText(token);
            }
            if (value is IFormattable formattable)
            {
                return formattable.ToString(null, _culture);
            }
            return value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>The parameters of a page group shown in a report.</summary>
    public class PageParametersGroupInfo
    {
        /// <summary>Initializes a new instance.</summary>
        public PageParametersGroupInfo(ResourceToken label, IEnumerable<string> parameterIds)
        {
            Label = label;
            ParameterIds = new List<string>(parameterIds ?? new string[0]);
        }

        /// <summary>Gets the group label.</summary>
        public ResourceToken Label { get; }

        /// <summary>Gets the ids of the group's parameters, in report order.</summary>
        public IList<string> ParameterIds { get; }
    }

    /// <summary>One column of a report: a parameter property and its header.</summary>
    public class ReportColumn
    {
        /// <summary>Initializes a new instance.</summary>
        public ReportColumn(int propertyId, ResourceToken header)
        {
            PropertyId = propertyId;
            Header = header;
        }

        /// <summary>Gets the parameter property shown.</summary>
        public int PropertyId { get; }

        /// <summary>Gets the header.</summary>
        public ResourceToken Header { get; }
    }

    /// <summary>Describes a report the DTM can generate.</summary>
    public class ExecutableReportInfo
    {
        private readonly List<ReportColumn> _columns = new List<ReportColumn>();
        private readonly List<PageParametersGroupInfo> _groups = new List<PageParametersGroupInfo>();

        /// <summary>Initializes a new instance.</summary>
        public ExecutableReportInfo(int reportId, ResourceToken name, bool containsOnlineData, IWorkingCopy workingCopy)
        {
            ReportId = reportId;
            Name = name;
            ContainsOnlineData = containsOnlineData;
            WorkingCopy = workingCopy;
        }

        /// <summary>Gets the report id.</summary>
        public int ReportId { get; }

        /// <summary>Gets the report name.</summary>
        public ResourceToken Name { get; }

        /// <summary>Gets whether the report shows online data.</summary>
        public bool ContainsOnlineData { get; }

        /// <summary>Gets the working copy the report reads.</summary>
        public IWorkingCopy WorkingCopy { get; }

        /// <summary>Gets or sets the description.</summary>
        public ResourceToken DescriptionToken { get; set; }

        /// <summary>Gets or sets the UI function the report belongs to.</summary>
        public int LinkedFunctionId { get; set; }

        /// <summary>Gets the columns.</summary>
        public IList<ReportColumn> Columns => _columns;

        /// <summary>Gets the page groups; empty for a report of all parameters.</summary>
        public IList<PageParametersGroupInfo> PageParametersGroups => _groups;

        /// <summary>Adds a column showing property <paramref name="propertyId"/> of each parameter.</summary>
        public void AddColumn(int propertyId, ResourceToken header)
        {
            _columns.Add(new ReportColumn(propertyId, header));
        }

        /// <summary>Adds a page group.</summary>
        public void AddPageParametersGroupInfo(PageParametersGroupInfo info)
        {
            _groups.Add(info);
        }
    }

    /// <summary>
    /// Base of the reporting of a DTM: the reports registered by <see cref="InitializeReportInfo"/>, each generated as a
    /// semicolon-separated file (header row, then one row per parameter) into a folder.
    /// </summary>
    public abstract class ReportingBase
    {
        private readonly object _sync = new object();
        private List<ExecutableReportInfo> _reports;

        /// <summary>Initializes a new instance.</summary>
        protected ReportingBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
        {
            DeviceModel = deviceModel;
            ExecutionType = executionType;
        }

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Gets how operations are run.</summary>
        protected DtmOperationExecutionType ExecutionType { get; }

        #region Frame entry points

        /// <summary>Returns the reports the DTM offers (registered on first use).</summary>
        public IList<ExecutableReportInfo> GetReportInfo()
        {
            lock (_sync)
            {
                if (_reports == null)
                {
                    _reports = new List<ExecutableReportInfo>();
                    InitializeReportInfo();
                }
                return _reports.ToList();
            }
        }

        /// <summary>Starts generating report <paramref name="reportId"/> into the folder <paramref name="directoryPath"/>.</summary>
        public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, AsyncCallback callback, ProgressCallback progress, object asyncState)
        {
            var operation = new ManualDtmOperation<string>("GenerateReport", op =>
            {
                try
                {
                    GenerateReport(op, reportId, directoryPath, op.CancellationToken, progress, asyncState);
                }
                catch (Exception e)
                {
                    op.SetException(e);
                }
            }, callback, asyncState);
            FrameworkOperations.Start(DeviceModel?.DtmComponent, "Reporting", operation, ExecutionType);
            return operation;
        }

        /// <summary>Waits for a report; returns the path of the generated file.</summary>
        public string EndGenerateReport(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<string>.End(asyncResult);
        }

        #endregion

        /// <summary>Creates a constant token.</summary>
        protected ResourceToken C(string constant)
        {
            return new ResourceToken(constant);
        }

        /// <summary>Creates a token to translate.</summary>
        protected ResourceToken T(string text)
        {
            return new ResourceToken(string.Empty, text);
        }

        /// <summary>Registers a report (the first argument is reserved).</summary>
        protected void AddExecutableReport(object reserved, ExecutableReportInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            lock (_sync)
            {
                (_reports ?? (_reports = new List<ExecutableReportInfo>())).Add(info);
            }
        }

        /// <summary>Registers the reports.</summary>
        protected virtual void InitializeReportInfo()
        {
        }

        /// <summary>Creates the cell reader.</summary>
        protected virtual IParameterPropertyMapper CreateParameterPropertyMapper()
        {
            return new DefaultParameterPropertyMapper(DeviceModel?.ResourceProvider, DeviceModel?.CurrentCulture);
        }

        /// <summary>Generates a report file into <paramref name="directoryPath"/>; completes the operation with its path.</summary>
        protected virtual void GenerateReport(ManualDtmOperation<string> operation, int reportId, Uri directoryPath,
            DtmOperationCancellationToken cancel, ProgressCallback progress, object asyncState)
        {
            ExecutableReportInfo report = GetReportInfo().FirstOrDefault(r => r.ReportId == reportId);
            if (report == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "There is no report with id {0}.", reportId), nameof(reportId));
            }
            if (directoryPath == null)
            {
                throw new ArgumentNullException(nameof(directoryPath));
            }
            IParameterPropertyMapper mapper = CreateParameterPropertyMapper() ?? new DefaultParameterPropertyMapper(null, CultureInfo.InvariantCulture);
            string folder = directoryPath.IsAbsoluteUri ? directoryPath.LocalPath : directoryPath.OriginalString;
            Directory.CreateDirectory(folder);

            List<IParameter> rows = SelectParameters(report);
            var text = new StringBuilder();
            text.AppendLine(string.Join(";", report.Columns.Select(c => Cell(mapper.GetText(c.Header)))));
            for (int i = 0; i < rows.Count; i++)
            {
                cancel.ThrowIfCancellationRequested();
                text.AppendLine(string.Join(";", report.Columns.Select(c => Cell(mapper.GetPropertyText(rows[i], c.PropertyId)))));
                progress?.Invoke(new ProgressInfo(rows.Count == 0 ? 100 : (i + 1) * 100 / rows.Count), asyncState);
            }

            string name = new string(mapper.GetText(report.Name).Select(ch => Path.GetInvalidFileNameChars().Contains(ch) || ch == ' ' ? '_' : ch).ToArray());
            string path = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "Report{0}_{1}.csv", report.ReportId, name));
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
            operation.SetResult(path);
        }

        private static List<IParameter> SelectParameters(ExecutableReportInfo report)
        {
            if (report.WorkingCopy == null)
            {
                return new List<IParameter>();
            }
            if (report.PageParametersGroups.Count == 0)
            {
                return report.WorkingCopy.ParameterAccess.AllParameters.ToList();
            }
            return report.PageParametersGroups
                .SelectMany(g => g.ParameterIds)
                .Select(id => report.WorkingCopy.ParameterAccess.GetParameter(id))
                .Where(p => p != null)
                .ToList();
        }

        private static string Cell(string text)
        {
            text = text ?? string.Empty;
            return text.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
