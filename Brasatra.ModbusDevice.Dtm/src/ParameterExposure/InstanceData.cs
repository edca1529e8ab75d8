/*
 * Provides instance data for parameter exposure by deriving from InstanceDataBase with GUI
 * execution. GetDataInfo, Read and Write only call the matching base method with the same
 * arguments, so results, progress reporting and cancellation all follow the base implementation.
 * DeviceModel.CreateParameterExposureObjects constructs one instance with its model and registers
 * it through SetInstanceData, right after the hardware information object.
 */
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.DataAccess;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    /// <summary>
    /// Class that represents the functionality of the standard defined 'IInstanceData' interface.
    /// </summary>
    public class InstanceData : InstanceDataBase
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="deviceModel">
        /// The device model the instance data belongs to.
        /// </param>
        public InstanceData(DeviceModelBase deviceModel)
            : base(deviceModel, DtmOperationExecutionType.GUI)
        {
        }

        /// <summary>
        /// Pure pass-through; the data description the frame receives is whatever the base builds
        /// for this model.
        /// </summary>
        protected override void GetDataInfo(ManualDtmOperation<DataInfo> operation, DtmOperationCancellationToken cancellationToken,
            Fdt.ProgressCallback progress)
        {
            base.GetDataInfo(operation, cancellationToken, progress);
        }

        /// <summary>
        /// Forwards read requests as received, so an empty or cancelled request list behaves as in
        /// the base.
        /// </summary>
        protected override void Read(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<Fdt.FdtList<ResponseInfo>> operation, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationCancellationToken cancellationToken, Fdt.FdtList<ReadRequest> readRequests, Fdt.ProgressCallback<Fdt.FdtList<ResponseInfo>> progressCallback)
        {
            base.Read(operation, cancellationToken, readRequests, progressCallback);
        }

        /// <summary>
        /// Forwards write requests as received; any validation or rejection of written values comes
        /// from the base.
        /// </summary>
        protected override void Write(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<Fdt.FdtList<ResponseInfo>> operation, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationCancellationToken cancellationToken, Fdt.FdtList<WriteRequest> writeRequests, Fdt.ProgressCallback<Fdt.FdtList<ResponseInfo>> progressCallback)
        {
            base.Write(operation, cancellationToken, writeRequests, progressCallback);
        }


    }
}
