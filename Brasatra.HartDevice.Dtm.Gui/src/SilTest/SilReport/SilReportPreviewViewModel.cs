using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.HartDevice.Dtm.Gui.SilTest.SilReport
{
    /// <summary>
    /// The SIL proof test report as the preview shows it: the device, the overall result and one
    /// row per test, translated once in the culture of the user interface.
    /// </summary>
    public class SilReportPreviewViewModel
    {
        #region Constructors

        /// <summary>
        /// Builds the report from the DTM's answer.
        /// </summary>
        /// <param name="response">The report entry and the registered test model.</param>
        /// <param name="resourceProvider">Translates the test names and results.</param>
        /// <param name="culture">The culture of the user interface.</param>
        public SilReportPreviewViewModel(GeneratePdfResponse response, IResourceProvider resourceProvider, CultureInfo culture)
        {
            string T(string token) => token == null ? string.Empty : resourceProvider.TranslateToken(new ResourceToken(string.Empty, token), culture);

            SilTestModel data = response.SilTestData ?? new SilTestModel();
            SingleSilTestResultModel table = response.SingleSilTestModelFromBl?.ResultTables?.FirstOrDefault();
            Title = T("SilProofTestReport");
            DeviceType = data.DeviceType;
            DeviceRange = data.DeviceRange;
            DeviceSerialNumber = data.DeviceSerialNumber;
            Result = table == null ? string.Empty : T(table.ResultStatus);
            Rows = (table?.CommentTable?.Rows ?? new List<ResultRow>())
                .Select(row => new ResultRow { ColumnLeft = T(row.ColumnLeft), ColumnRight = T(row.ColumnRight) }).ToList();
        }

        #endregion

        #region Properties

        public string Title { get; }

        public string DeviceType { get; }

        public string DeviceRange { get; }

        public string DeviceSerialNumber { get; }

        /// <summary>
        /// The overall result (Positive or Negative, translated).
        /// </summary>
        public string Result { get; }

        /// <summary>
        /// One row per test: its name and its result.
        /// </summary>
        public List<ResultRow> Rows { get; }

        #endregion
    }
}
