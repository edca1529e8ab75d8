using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Brasatra.HartDevice.Dtm.Shared.SilTest;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.HartDevice.Dtm.Gui.SilTest
{
    /// <summary>
    /// The SIL proof test as a page shows it: the device data and one entry per test, in the
    /// order of the page's test ids.
    /// </summary>
    public class SilTestViewModel : ViewModelElement
    {
        #region Fields

        private string _deviceType;
        private string _deviceRange;
        private string _deviceSerialNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates one not started entry per test id.
        /// </summary>
        /// <param name="testIds">The test ids; they are also the tests' names.</param>
        public SilTestViewModel(string[] testIds)
        {
            Tests = new ObservableCollection<SingleSilTestViewModel>(testIds.Select(id => new SingleSilTestViewModel(id)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The tests, in the order of the test ids.
        /// </summary>
        public ObservableCollection<SingleSilTestViewModel> Tests { get; }

        public string DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value, "DeviceType"); }
        }

        public string DeviceRange
        {
            get { return _deviceRange; }
            set { SetProperty(ref _deviceRange, value, "DeviceRange"); }
        }

        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            set { SetProperty(ref _deviceSerialNumber, value, "DeviceSerialNumber"); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Takes over the state of the test of the same name, as the business logic keeps it.
        /// </summary>
        /// <param name="model">The test; null or an unknown name changes nothing.</param>
        public void Update(SingleSilTestModel model)
        {
            SingleSilTestViewModel test = model == null ? null : Tests.FirstOrDefault(t => t.TestName == model.TestName);
            if (test == null)
            {
                return;
            }

            test.TestStatus = model.TestStatus;
            test.TestCompleted = model.TestCompleted;
            test.TestFailed = model.TestFailed;
            test.ResultTables = model.ResultTables ?? new List<SingleSilTestResultModel>();
            test.InProgress = Visibility.Collapsed;
            test.TestDoneVisibility = Visibility.Visible;
        }

        #endregion
    }

    /// <summary>
    /// One test of the SIL proof test: its state and its result tables.
    /// </summary>
    public class SingleSilTestViewModel : ViewModelElement
    {
        #region Fields

        private bool _testStatus;
        private bool _testCompleted;
        private bool _testFailed;
        private Visibility _inProgress = Visibility.Collapsed;
        private Visibility _testDoneVisibility = Visibility.Visible;
        private List<SingleSilTestResultModel> _resultTables = new List<SingleSilTestResultModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a not started test.
        /// </summary>
        /// <param name="testName">The test id.</param>
        public SingleSilTestViewModel(string testName)
        {
            TestName = testName;
            DefaultEmptyResult = new SingleSilTestResultModel { TestName = testName };
        }

        #endregion

        #region Properties

        /// <summary>
        /// The test id.
        /// </summary>
        public string TestName { get; }

        /// <summary>
        /// True when the test passed.
        /// </summary>
        public bool TestStatus
        {
            get { return _testStatus; }
            set { SetProperty(ref _testStatus, value, "TestStatus"); }
        }

        public bool TestCompleted
        {
            get { return _testCompleted; }
            set { SetProperty(ref _testCompleted, value, "TestCompleted"); }
        }

        public bool TestFailed
        {
            get { return _testFailed; }
            set { SetProperty(ref _testFailed, value, "TestFailed"); }
        }

        /// <summary>
        /// Visible while the test (or the report) is being made.
        /// </summary>
        public Visibility InProgress
        {
            get { return _inProgress; }
            set { SetProperty(ref _inProgress, value, "InProgress"); }
        }

        public Visibility TestDoneVisibility
        {
            get { return _testDoneVisibility; }
            set { SetProperty(ref _testDoneVisibility, value, "TestDoneVisibility"); }
        }

        public List<SingleSilTestResultModel> ResultTables
        {
            get { return _resultTables; }
            set { SetProperty(ref _resultTables, value, "ResultTables"); }
        }

        /// <summary>
        /// The result shown while the test has not run.
        /// </summary>
        public SingleSilTestResultModel DefaultEmptyResult { get; }

        #endregion
    }
}
