/*
 * Exposes device data through DeviceDataBase, bound to a device model with GUI execution. The
 * GetDataInfo, Read and Write overrides pass every argument unchanged to the base class, so all
 * data-info, read and write handling is the base behavior.
 * DeviceModel.CreateParameterExposureObjects creates one instance and registers it through
 * SetDeviceData.
 */
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.ParameterExposure;

namespace Brasatra.ModbusDevice.Dtm.ParameterExposure
{
    public class DeviceData : DeviceDataBase
    {
        /// <summary>
        /// GUI is the execution type given to the base for this object's operations; the model is
        /// passed through as received.
        /// </summary>
        public DeviceData(DeviceModelBase deviceModel)
            : base(deviceModel, Fdt.Dtm.CommonComponent.Contract.DtmOperations.DtmOperationExecutionType.GUI)
        {
        }

        protected override void GetDataInfo(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<Fdt.Dtm.DataAccess.DataInfo> operation, 
            Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationCancellationToken cancellationToken, 
            Fdt.ProgressCallback progress)
        {
            base.GetDataInfo(operation, cancellationToken, progress);
        }

        /// <summary>
        /// Adds no logic: the base receives the same operation, token, requests and callback, so
        /// empty request lists and cancellation are handled exactly as the base handles them.
        /// </summary>
        protected override void Read(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> operation, 
            Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationCancellationToken cancellationToken, 
            Fdt.FdtList<Fdt.Dtm.DataAccess.ReadRequest> readRequests, 
            Fdt.ProgressCallback<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> progressCallback)
        {
            base.Read(operation, cancellationToken, readRequests, progressCallback);
        }

        /// <summary>
        /// Same pass-through as Read, with writeRequests forwarded untouched.
        /// </summary>
        protected override void Write(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> operation, 
            Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationCancellationToken cancellationToken, 
            Fdt.FdtList<Fdt.Dtm.DataAccess.WriteRequest> writeRequests, 
            Fdt.ProgressCallback<Fdt.FdtList<Fdt.Dtm.DataAccess.ResponseInfo>> progressCallback)
        {
            base.Write(operation, cancellationToken, writeRequests, progressCallback);
        }
    }
}
