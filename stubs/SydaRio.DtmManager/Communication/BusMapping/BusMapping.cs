// Stand-in for the DTM framework's bus-mapping bases (SydaRio.DtmManager.Communication.BusMapping): model, job template and job init data, written from their callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Fdt;
using Fdt.Communication;

using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Parameter;

namespace SydaRio.DtmManager.Communication.BusMapping
{
    /// <summary>
    /// The data every bus-mapping job is created with: the working copy and the parameter
    /// requests of one communication job, and the logger.
    /// </summary>
    public class BusMappingJobBasicInitData
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="workingCopy">The working copy the job reads and writes.</param>
        /// <param name="readRequests">The parameters to read.</param>
        /// <param name="writeRequests">The parameters to write.</param>
        /// <param name="busMappingLogger">The logger.</param>
        public BusMappingJobBasicInitData(IWorkingCopy workingCopy, IEnumerable<ParameterReadRequest> readRequests,
            IEnumerable<ParameterWriteRequest> writeRequests, IBusMappingLogger busMappingLogger)
        {
            WorkingCopy = workingCopy;
            ReadRequests = (readRequests ?? Enumerable.Empty<ParameterReadRequest>()).ToList().AsReadOnly();
            WriteRequests = (writeRequests ?? Enumerable.Empty<ParameterWriteRequest>()).ToList().AsReadOnly();
            BusMappingLogger = busMappingLogger;
        }

        /// <summary>Gets the working copy.</summary>
        public IWorkingCopy WorkingCopy { get; }

        /// <summary>Gets the parameters to read.</summary>
        public ReadOnlyCollection<ParameterReadRequest> ReadRequests { get; }

        /// <summary>Gets the parameters to write.</summary>
        public ReadOnlyCollection<ParameterWriteRequest> WriteRequests { get; }

        /// <summary>Gets the logger.</summary>
        public IBusMappingLogger BusMappingLogger { get; }
    }

    /// <summary>
    /// Template of a bus-mapping job: the driver asks for transaction requests while
    /// <see cref="NeedMoreTransactions"/> is true and hands each batch of responses back.
    /// </summary>
    public abstract class BusMappingJobBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="basicInitData">The init data.</param>
        protected BusMappingJobBase(BusMappingJobBasicInitData basicInitData)
        {
            if (basicInitData == null)
            {
                throw new ArgumentNullException("basicInitData");
            }

            WorkingCopy = basicInitData.WorkingCopy;
            ReadRequests = basicInitData.ReadRequests;
            WriteRequests = basicInitData.WriteRequests;
            BusMappingLogger = basicInitData.BusMappingLogger;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the logger.</summary>
        public IBusMappingLogger BusMappingLogger { get; }

        /// <summary>Gets whether another pass of transactions is needed.</summary>
        public abstract bool NeedMoreTransactions { get; }

        /// <summary>Gets the share of the transactions created so far, in percent.</summary>
        public abstract int PercentTransactionsCreation { get; }

        /// <summary>Gets the working copy the job reads and writes.</summary>
        protected IWorkingCopy WorkingCopy { get; }

        /// <summary>Gets the parameters to read.</summary>
        protected ReadOnlyCollection<ParameterReadRequest> ReadRequests { get; }

        /// <summary>Gets the parameters to write.</summary>
        protected ReadOnlyCollection<ParameterWriteRequest> WriteRequests { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates the transaction requests of the next pass (for the driver).
        /// </summary>
        /// <returns>The requests.</returns>
        internal FdtList<TransactionRequest> CreateNextTransactionRequests()
        {
            return CreateTransactionRequests();
        }

        /// <summary>
        /// Maps the responses of a pass into the working copy (for the driver).
        /// </summary>
        /// <param name="results">The responses.</param>
        /// <param name="requests">The requests of the same pass.</param>
        internal void MapResponses(FdtList<TransactionResponse> results, FdtList<TransactionRequest> requests)
        {
            MapTransactionResponses(results, requests);
        }

        /// <summary>
        /// Creates the transaction requests of the next pass.
        /// </summary>
        /// <returns>The requests.</returns>
        protected abstract FdtList<TransactionRequest> CreateTransactionRequests();

        /// <summary>
        /// Maps the responses of a pass into the working copy.
        /// </summary>
        /// <param name="results">The responses.</param>
        /// <param name="requests">The requests of the same pass.</param>
        protected abstract void MapTransactionResponses(FdtList<TransactionResponse> results, FdtList<TransactionRequest> requests);

        #endregion Methods
    }

    /// <summary>
    /// Base of the bus-mapping models a device model registers per protocol; creates the jobs and
    /// the logger.
    /// </summary>
    public abstract class BusMappingModelBase
    {
        /// <summary>Gets or sets the logger shared by the jobs of this model.</summary>
        protected BusMappingLogger BusMappingLogger { get; set; }

        /// <summary>
        /// Sets up the parameter mappings; the default does nothing.
        /// </summary>
        public virtual void SetupBusMapping()
        {
        }

        /// <summary>
        /// Creates a job for one communication job.
        /// </summary>
        /// <param name="basicInitData">The init data.</param>
        /// <returns>The job.</returns>
        public abstract BusMappingJobBase CreateBusMappingJob(BusMappingJobBasicInitData basicInitData);

        /// <summary>
        /// Creates (once) the logger of this model.
        /// </summary>
        /// <param name="dtmRootPath">The folder for log files.</param>
        /// <param name="dtmSystemTag">The system tag of the DTM.</param>
        /// <returns>The logger.</returns>
        public virtual IBusMappingLogger CreateBusMappingLogger(string dtmRootPath, Guid dtmSystemTag)
        {
            if (BusMappingLogger == null)
            {
                BusMappingLogger = new DefaultBusMappingLogger(dtmRootPath, dtmSystemTag);
            }

            return BusMappingLogger;
        }
    }
}
