// Stand-in helper of the DTM framework's data access: reads and fills the FDT data access objects (Fdt.Dtm.DataAccess).
using System;
using System.Collections;
using System.Reflection;
using Fdt.Dtm.DataAccess;

namespace SydaRio.DtmManager.ParameterExposure
{
    /// <summary>
    /// The members of the FDT data access objects the exposure bases use: ReadRequest.Id, WriteRequest.Id/Value,
    /// ResponseInfo.Id/Value/ErrorMessage, DataInfo.DataItems of DataItem{Id, Label, DataType, Unit, IsReadOnly}
    /// (all text, IsReadOnly bool). Bound by name so this assembly builds while the FDT stand-in grows them.
    /// </summary>
    internal static class DataAccessContract
    {
        public static string GetId(ReadRequest request) => (string)Get(request, "Id");

        public static string GetId(WriteRequest request) => (string)Get(request, "Id");

        public static string GetValue(WriteRequest request) => (string)Get(request, "Value");

        public static ResponseInfo CreateResponse(string id, string value, string errorMessage)
        {
            var response = new ResponseInfo();
            Set(response, "Id", id);
            Set(response, "Value", value);
            Set(response, "ErrorMessage", errorMessage);
            return response;
        }

        public static void AddItem(DataInfo info, string id, string label, string dataType, string unit, bool isReadOnly)
        {
            var items = (IList)Get(info, "DataItems");
            Type itemType = typeof(DataInfo).Assembly.GetType("Fdt.Dtm.DataAccess.DataItem", true);
            object item = Activator.CreateInstance(itemType);
            Set(item, "Id", id);
            Set(item, "Label", label);
            Set(item, "DataType", dataType);
            Set(item, "Unit", unit);
            Set(item, "IsReadOnly", isReadOnly);
            items.Add(item);
        }

        private static PropertyInfo Property(object target, string name)
        {
            PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                throw new NotSupportedException(target.GetType().FullName + " has no property " + name + ".");
            }
            return property;
        }

        private static object Get(object target, string name) => Property(target, name).GetValue(target);

        private static void Set(object target, string name, object value) => Property(target, name).SetValue(target, value);
    }
}
