// Stand-in for the DTM framework's OnlineOperationBase and SupportedTransfer (SydaRio.DtmManager.FdtIntegration): upload, download, device status and their frame entry points.
using System;

using Fdt;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

using SydaRio.DtmManager.Globalization;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// The transfer directions a DTM supports.
    /// </summary>
    [Flags]
    public enum SupportedTransfer
    {
        /// <summary>No transfer.</summary>
        None = 0,

        /// <summary>Upload: read the device.</summary>
        ReadDevice = 1,

        /// <summary>Download: write the device.</summary>
        WriteDevice = 2
    }

    /// <summary>
    /// Base of the online operations of a DTM: runs the product's upload, download and status
    /// bodies as DTM operations; the bodies complete the operations.
    /// </summary>
    public abstract class OnlineOperationBase
    {
        #region Fields

        private readonly DtmOperationExecutionType _executionType;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        /// <param name="executionType">How the operations are run.</param>
        protected OnlineOperationBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
        {
            DeviceModel = deviceModel;
            _executionType = executionType;
        }

        #endregion Constructors

        #region Properties

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        #endregion Properties

        #region Frame entry points

        /// <summary>
        /// Starts an upload (read the device into the datasets).
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginReadDataFromDevice(AsyncCallback callback, ProgressCallback progressCallback, object asyncState)
        {
            var operation = new ManualDtmOperation("ReadDataFromDevice", op => ReadDataFromDevice(op, op.CancellationToken, progressCallback), callback, asyncState);
            Start("ReadDataFromDevice", operation);
            return operation;
        }

        /// <summary>
        /// Waits for an upload and rethrows its failure.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        public void EndReadDataFromDevice(IAsyncResult asyncResult)
        {
            ManualDtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Starts a download (write the offline data to the device).
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginWriteDataToDevice(AsyncCallback callback, ProgressCallback progressCallback, object asyncState)
        {
            var operation = new ManualDtmOperation("WriteDataToDevice", op => WriteDataToDevice(op, op.CancellationToken, progressCallback), callback, asyncState);
            Start("WriteDataToDevice", operation);
            return operation;
        }

        /// <summary>
        /// Waits for a download and rethrows its failure.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        public void EndWriteDataToDevice(IAsyncResult asyncResult)
        {
            ManualDtmOperation.End(asyncResult);
        }

        /// <summary>
        /// Starts to read the device status.
        /// </summary>
        /// <param name="callback">Called on completion.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        /// <param name="asyncState">The caller state.</param>
        /// <returns>The pending operation.</returns>
        public IAsyncResult BeginReadDeviceStatus(AsyncCallback callback, ProgressCallback progressCallback, object asyncState)
        {
            var operation = new ManualDtmOperation<DeviceStatus>("ReadDeviceStatus", op => ReadDeviceStatus(op, progressCallback), callback, asyncState);
            Start("ReadDeviceStatus", operation);
            return operation;
        }

        /// <summary>
        /// Waits for the device status.
        /// </summary>
        /// <param name="asyncResult">The pending operation.</param>
        /// <returns>The status.</returns>
        public DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<DeviceStatus>.End(asyncResult);
        }

        /// <summary>
        /// Gets the transfer directions the DTM supports.
        /// </summary>
        /// <returns>The directions.</returns>
        public SupportedTransfer QuerySupportedTransfers()
        {
            return GetSupportedTransfers();
        }

        /// <summary>
        /// Cancels an upload; the base requests cancellation of the operation.
        /// </summary>
        /// <param name="asyncResult">The pending upload.</param>
        public virtual void CancelReadDataFromDevice(IAsyncResult asyncResult)
        {
            (asyncResult as ManualDtmOperation)?.Cancel();
        }

        /// <summary>
        /// Cancels a download; the base requests cancellation of the operation.
        /// </summary>
        /// <param name="asyncResult">The pending download.</param>
        public virtual void CancelWriteDataToDevice(IAsyncResult asyncResult)
        {
            (asyncResult as ManualDtmOperation)?.Cancel();
        }

        #endregion Frame entry points

        #region Methods

        /// <summary>
        /// Reads the device into the datasets; completes the operation.
        /// </summary>
        /// <param name="operation">The operation to complete.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        protected abstract void ReadDataFromDevice(ManualDtmOperation operation, DtmOperationCancellationToken token, ProgressCallback progressCallback);

        /// <summary>
        /// Writes the offline data to the device; completes the operation.
        /// </summary>
        /// <param name="operation">The operation to complete.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        protected abstract void WriteDataToDevice(ManualDtmOperation operation, DtmOperationCancellationToken token, ProgressCallback progressCallback);

        /// <summary>
        /// Reads the device status; completes the operation.
        /// </summary>
        /// <param name="operation">The operation to complete.</param>
        /// <param name="progressCallback">Progress callback, may be null.</param>
        protected abstract void ReadDeviceStatus(ManualDtmOperation<DeviceStatus> operation, ProgressCallback progressCallback);

        /// <summary>
        /// Tells the supported transfer directions.
        /// </summary>
        /// <returns>The directions.</returns>
        protected abstract SupportedTransfer GetSupportedTransfers();

        /// <summary>
        /// Creates an untranslated text.
        /// </summary>
        /// <param name="constant">The text.</param>
        /// <returns>The token.</returns>
        protected ResourceToken C(string constant)
        {
            return new ResourceToken(constant);
        }

        private void Start(string group, ManualDtmOperation operation)
        {
            FrameworkOperations.Start(DeviceModel.DtmComponent, group, operation, _executionType);
        }

        #endregion Methods
    }
}
