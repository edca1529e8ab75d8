/*
 * Defines contracts for SIL test data shown in a WPF view. A view model holds device identity
 * strings and an observable list of tests, each with status flags, visibility values, a name and
 * result models. Each result carries a status string and a comment table of two-column rows.
 */
namespace Brasatra.HartDevice.Dtm.Shared.SilTest
{
    using System.Collections.Generic;
    using System.Windows;

    public interface ISilTestModel
    {
        bool TestStatus { get; set; }
        Visibility TestDoneVisibility { get; set; }

        Visibility InProgress { get; set; }

        bool TestCompleted { get; set; }

        bool TestFailed { get; set; }

        string TestName { get; set; }

        List<ISilTestResultModel> ResultTables { get; set; }
        ISilTestResultModel DefaultEmptyResult { get; set; }
    }

    public interface ISilTestViewModel
    {
        /// <summary>
        /// Get-only, so views track this one collection instance, which raises change notifications
        /// as tests are added or removed.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ISilTestModel> Tests { get; }

        string DeviceType { get; set; }
        string DeviceRange { get; set; }
        string DeviceSerialNumber { get; set; }
    }

    public interface IResultRow
    {
        /// <summary>
        /// Each row pairs two strings, one per table column.
        /// </summary>
        string ColumnLeft { get; set; }
        string ColumnRight { get; set; }
    }

    public interface IResultCommentTable
    {
        string CommentHeader { get; set; }
        List<IResultRow> Rows { get; set; }
    }

    public interface ISilTestResultModel
    {
        string TestName { get; set; }
        string ResultStatus { get; set; }

        IResultCommentTable CommentTable { get; set; }
    }
}
