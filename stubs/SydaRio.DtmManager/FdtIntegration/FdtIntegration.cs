// Stand-in for the DTM framework's FDT integration bases (SydaRio.DtmManager.FdtIntegration): the audit trail kinds and the hardware scan.
using System;

using Fdt;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;

using SydaRio.DtmManager.Communication;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// The kinds of audit trail a DTM supports.
    /// </summary>
    public enum SupportedAuditTrail
    {
        /// <summary>No audit trail.</summary>
        None,

        /// <summary>The audit trail is kept as reports of the changed parameters.</summary>
        ReportBased
    }

    /// <summary>
    /// Base of the hardware scan of a DTM: runs <see cref="HardwareScan"/> as a DTM operation.
    /// </summary>
    public abstract class HardwareInformationBase
    {
        private readonly IDtmOperationController _controller;
        private readonly DtmOperationExecutionType _executionType;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="controller">Runs the scan operations.</param>
        /// <param name="executionType">How the scans are run.</param>
        protected HardwareInformationBase(IDtmOperationController controller, DtmOperationExecutionType executionType)
        {
            _controller = controller;
            _executionType = executionType;
        }

        /// <summary>
        /// Starts a hardware scan.
        /// </summary>
        /// <param name="protocolId">The bus protocol.</param>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginHardwareScan(Guid protocolId, AsyncCallback callback, ProgressCallback progressCallback, object asyncState)
        {
            var operation = new ManualDtmOperation<DeviceScanInfo>("HardwareScan",
                op => HardwareScan(op, op.CancellationToken, protocolId, progressCallback), callback, asyncState);
            FrameworkOperations.Start(_controller, "HardwareScan", operation, _executionType);
            return operation;
        }

        /// <summary>
        /// Waits for a hardware scan.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The scan result.</returns>
        public DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<DeviceScanInfo>.End(asyncResult);
        }

        /// <summary>
        /// Scans the device; completes the operation with the result.
        /// </summary>
        /// <param name="operation">The operation to complete.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="protocolId">The bus protocol.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        protected abstract void HardwareScan(ManualDtmOperation<DeviceScanInfo> operation, DtmOperationCancellationToken cancellationToken,
            Guid protocolId, ProgressCallback progressCallback);
    }
}
