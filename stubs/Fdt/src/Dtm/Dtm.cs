// Stand-in for the FDT 2.0 DTM types of namespaces Fdt.Dtm, Fdt.Dtm.Ui, Fdt.Dtm.Functions and Fdt.Dtm.DataAccess, written from the product's calls.
using System.Runtime.Serialization;

namespace Fdt.Dtm
{
    /// <summary>
    /// Base of the events a DTM sends to its user interfaces.
    /// </summary>
    [DataContract]
    public abstract class DtmEventMessage
    {
    }

    /// <summary>
    /// Base of the messages a DTM user interface sends to its DTM.
    /// </summary>
    [DataContract]
    public abstract class DtmRequestMessage
    {
    }

    /// <summary>
    /// Base of the answers a DTM gives to its user interfaces.
    /// </summary>
    [DataContract]
    public abstract class DtmResponseMessage
    {
    }

    /// <summary>
    /// Describes the DTM type.
    /// </summary>
    [DataContract]
    public class TypeInfo
    {
        /// <summary>Gets or sets the product name of the DTM.</summary>
        [DataMember]
        public string ProductName { get; set; }
    }
}

namespace Fdt.Dtm.Ui
{
    /// <summary>
    /// The FDT data source a user interface shows.
    /// </summary>
    public enum DataSource
    {
        /// <summary>The data of the base layer.</summary>
        BaseLayer,

        /// <summary>The inline (edited) data.</summary>
        Inline,

        /// <summary>The device data.</summary>
        Online
    }

    /// <summary>
    /// The operation mode a user interface is opened in.
    /// </summary>
    public enum UiOperationMode
    {
        /// <summary>Offline.</summary>
        Offline,

        /// <summary>Online.</summary>
        Online
    }
}

namespace Fdt.Dtm.Functions
{
    /// <summary>
    /// The functions a DTM offers.
    /// </summary>
    [DataContract]
    public class FunctionInfo
    {
        /// <summary>
        /// Initializes an empty function info.
        /// </summary>
        public FunctionInfo()
        {
            FunctionItems = new FdtList<FunctionItem>();
        }

        /// <summary>Gets or sets the functions.</summary>
        [DataMember]
        public FdtList<FunctionItem> FunctionItems { get; set; }

        /// <summary>Gets or sets the id of the default function.</summary>
        [DataMember]
        public int DefaultFunctionId { get; set; }
    }

    /// <summary>
    /// Base of the function descriptions.
    /// </summary>
    [DataContract]
    public abstract class FunctionItem
    {
        /// <summary>Gets or sets the function id.</summary>
        [DataMember]
        public int FunctionId { get; set; }

        /// <summary>Gets or sets the label.</summary>
        [DataMember]
        public string Label { get; set; }
    }

    /// <summary>
    /// A user interface function.
    /// </summary>
    [DataContract]
    public class UiFunction : FunctionItem
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="label">The label.</param>
        /// <param name="enabled">Whether the function can be started.</param>
        /// <param name="hidden">Whether the function is hidden.</param>
        public UiFunction(int functionId, string label, bool enabled, bool hidden)
        {
            FunctionId = functionId;
            Label = label;
            Enabled = enabled;
            Hidden = hidden;
        }

        /// <summary>Gets or sets whether the function can be started.</summary>
        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>Gets or sets whether the function is hidden.</summary>
        [DataMember]
        public bool Hidden { get; set; }

        /// <summary>Gets or sets the FDT application id.</summary>
        [DataMember]
        public ApplicationId ApplicationId { get; set; }

        /// <summary>Gets or sets the descriptor.</summary>
        [DataMember]
        public string Descriptor { get; set; }
    }

    /// <summary>
    /// An argument of a command function.
    /// </summary>
    [DataContract]
    public class FunctionArgument
    {
    }

    /// <summary>
    /// The result of a command function.
    /// </summary>
    [DataContract]
    public class FunctionResult
    {
    }
}

namespace Fdt.Dtm.DataAccess
{
    /// <summary>
    /// One data item of a DTM's data info.
    /// </summary>
    [DataContract]
    public class DataItem
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string DataType { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }
    }

    /// <summary>
    /// Describes the data items a DTM exposes.
    /// </summary>
    [DataContract]
    public class DataInfo
    {
        [DataMember]
        public FdtList<DataItem> DataItems { get; set; } = new FdtList<DataItem>();
    }

    /// <summary>
    /// A request to read a data item.
    /// </summary>
    [DataContract]
    public class ReadRequest
    {
        [DataMember]
        public string Id { get; set; }
    }

    /// <summary>
    /// A request to write a data item.
    /// </summary>
    [DataContract]
    public class WriteRequest
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    /// <summary>
    /// The answer to a read or write request.
    /// </summary>
    [DataContract]
    public class ResponseInfo
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
