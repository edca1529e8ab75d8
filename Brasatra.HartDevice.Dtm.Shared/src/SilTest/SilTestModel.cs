using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Brasatra.HartDevice.Dtm.Shared.SilTest
{
    /// <summary>
    /// Sil test data model
    /// </summary>
    [DataContract]
    public class SingleSilTestModel
    {
        /// <summary>
        /// Gets or sets the test status.
        /// Is the last test passsed
        /// </summary>
        /// <value>
        /// The test status.
        /// True - Passed
        /// False - Failed
        /// </value>
        [DataMember]
        public bool TestStatus { get; set; }

        /// <summary>
        /// Gets or sets the test done visibility.
        /// </summary>
        /// <value>
        /// The test done visibility.
        /// </value>
        [DataMember]
        public Visibility TestDoneVisibility { get; set; }

        /// <summary>
        /// Gets or sets the in progress visibility.
        /// </summary>
        /// <value>
        /// The in progress visibility.
        /// </value>
        [DataMember]
        public Visibility InProgress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [test completed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [test completed]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool TestCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [test failed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [test failed]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool TestFailed { get; set; }

        /// <summary>
        /// Gets or sets the name of the test.
        /// </summary>
        /// <value>
        /// The name of the test.
        /// </value>
        [DataMember]
        public string TestName { get; set; }

        /// <summary>
        /// Gets or sets the result tables.
        /// </summary>
        /// <value>
        /// The result tables.
        /// </value>
        [DataMember]
        public List<SingleSilTestResultModel> ResultTables { get; set; }

        /// <summary>
        /// Gets or sets the default empty result.
        /// </summary>
        /// <value>
        /// The default empty result.
        /// </value>
        [DataMember]
        public SingleSilTestResultModel DefaultEmptyResult { get; set; }
    }

    /// <summary>
    /// Single sil test result model
    /// </summary>
    [DataContract]
    public class SingleSilTestResultModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleSilTestResultModel"/> class.
        /// </summary>
        public SingleSilTestResultModel()
        {
            // The comment table is created here so that a new result never has a null
            // CommentTable. A DataContract deserializer does not run this constructor, so a
            // deserialized object gets only what the data contains.
            this.CommentTable = new ResultCommentTable();
        }

        /// <summary>
        /// Gets or sets the name of the test.
        /// </summary>
        /// <value>
        /// The name of the test.
        /// </value>
        [DataMember]
        public string TestName { get; set; }

        /// <summary>
        /// Gets or sets the result status.
        /// </summary>
        /// <value>
        /// The result status.
        /// </value>
        [DataMember]
        public string ResultStatus { get; set; }

        /// <summary>
        /// Gets or sets the comment table.
        /// </summary>
        /// <value>
        /// The comment table.
        /// </value>
        [DataMember]
        public ResultCommentTable CommentTable { get; set; }
    }

    /// <summary>
    /// The result comment data model
    /// </summary>
    [DataContract]
    public class ResultCommentTable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultCommentTable"/> class.
        /// </summary>
        public ResultCommentTable()
        {
            // Rows starts empty rather than null for new instances. As with the result model,
            // deserialization skips this constructor.
            this.Rows = new List<ResultRow>();
        }

        /// <summary>
        /// Gets or sets the comment header.
        /// </summary>
        /// <value>
        /// The comment header.
        /// </value>
        [DataMember]
        public string CommentHeader { get; set; }

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>
        /// The rows.
        /// </value>
        [DataMember]
        public List<ResultRow> Rows { get; set; }
    }

    /// <summary>
    /// The result row data model
    /// </summary>
    [DataContract]
    public class ResultRow
    {
        /// <summary>
        /// Gets or sets the left column value.
        /// </summary>
        /// <value>
        /// The left column value.
        /// </value>
        [DataMember]
        public string ColumnLeft { get; set; }

        /// <summary>
        /// Gets or sets the right column value.
        /// </summary>
        /// <value>
        /// The right column value.
        /// </value>
        [DataMember]
        public string ColumnRight { get; set; }
    }

    /// <summary>
    /// Data contract for sil test result
    /// </summary>
    [DataContract]
    public class SilTestModel
    {
        /// <summary>
        /// Gets or sets the tests.
        /// </summary>
        /// <value>
        /// The tests.
        /// </value>
        [DataMember]
        public List<SingleSilTestModel> Tests { get; set; }

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        [DataMember]
        public string DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the device range.
        /// </summary>
        /// <value>
        /// The device range.
        /// </value>
        [DataMember]
        public string DeviceRange { get; set; }

        /// <summary>
        /// Gets or sets the device serial number.
        /// </summary>
        /// <value>
        /// The device serial number.
        /// </value>
        [DataMember]
        public string DeviceSerialNumber { get; set; }
    }
}
