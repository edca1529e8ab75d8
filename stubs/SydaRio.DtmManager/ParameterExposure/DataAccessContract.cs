// Stand-in helper of the DTM framework's data access: reads and fills the FDT data access objects (Fdt.Dtm.DataAccess).
using Fdt.Dtm.DataAccess;

namespace SydaRio.DtmManager.ParameterExposure
{
    /// <summary>
    /// The members of the FDT data access objects the exposure bases use.
    /// </summary>
    internal static class DataAccessContract
    {
        public static string GetId(ReadRequest request) => request.Id;

        public static string GetId(WriteRequest request) => request.Id;

        public static string GetValue(WriteRequest request) => request.Value;

        public static ResponseInfo CreateResponse(string id, string value, string errorMessage)
        {
            return new ResponseInfo { Id = id, Value = value, ErrorMessage = errorMessage };
        }

        public static void AddItem(DataInfo info, string id, string label, string dataType, string unit, bool isReadOnly)
        {
            info.DataItems.Add(new DataItem { Id = id, Label = label, DataType = dataType, Unit = unit, IsReadOnly = isReadOnly });
        }
    }
}
