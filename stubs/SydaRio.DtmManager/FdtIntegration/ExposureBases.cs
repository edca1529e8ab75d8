// Stand-in for the DTM framework's FDT adapters for ports and command functions (SydaRio.DtmManager.FdtIntegration), written from their callers.
using System;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Network;

namespace SydaRio.DtmManager.FdtIntegration
{
    /// <summary>
    /// Base of the port information of a DTM. Frame entry: BeginGetPortInfo/EndGetPortInfo.
    /// </summary>
    public abstract class PortsBase
    {
        private readonly IDtmOperationController _controller;
        private readonly DtmOperationExecutionType _executionType;

        /// <summary>Initializes a new instance.</summary>
        protected PortsBase(IDtmOperationController controller, DtmOperationExecutionType executionType)
        {
            _controller = controller;
            _executionType = executionType;
        }

        /// <summary>Starts reading the port information.</summary>
        public IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState)
        {
            var operation = new ManualDtmOperation<PortInfo>("GetPortInfo", op => GetPortInfo(op), callback, asyncState);
            FrameworkOperations.Start(_controller, "GetPortInfo", operation, _executionType);
            return operation;
        }

        /// <summary>Waits for the port information.</summary>
        public PortInfo EndGetPortInfo(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<PortInfo>.End(asyncResult);
        }

        /// <summary>Fills the port information; completes the operation.</summary>
        public virtual void GetPortInfo(ManualDtmOperation<PortInfo> operation)
        {
            operation.SetResult(new PortInfo(new FdtList<Port>()));
        }
    }

    /// <summary>
    /// Base of the command functions of a DTM. Frame entry: BeginExecuteCommand/EndExecuteCommand.
    /// </summary>
    public abstract class CommandFunctionBase
    {
        private readonly DtmOperationExecutionType _executionType;

        /// <summary>Initializes a new instance.</summary>
        protected CommandFunctionBase(DeviceModelBase deviceModel, DtmOperationExecutionType executionType)
        {
            DeviceModel = deviceModel;
            _executionType = executionType;
        }

        /// <summary>Gets the device model.</summary>
        protected DeviceModelBase DeviceModel { get; }

        /// <summary>Starts a command function.</summary>
        public IAsyncResult BeginExecuteCommand(int functionId, FdtList<FunctionArgument> parameters, AsyncCallback callback, ProgressCallback progress, object asyncState)
        {
            var operation = new ManualDtmOperation<FunctionResult>("ExecuteCommand",
                op => ExecuteCommand(op, op.CancellationToken, functionId, parameters, progress), callback, asyncState);
            FrameworkOperations.Start(DeviceModel?.DtmComponent, "ExecuteCommand", operation, _executionType);
            return operation;
        }

        /// <summary>Waits for a command function.</summary>
        public FunctionResult EndExecuteCommand(IAsyncResult asyncResult)
        {
            return ManualDtmOperation<FunctionResult>.End(asyncResult);
        }

        /// <summary>Executes a command function; completes the operation.</summary>
        protected virtual void ExecuteCommand(ManualDtmOperation<FunctionResult> operation, DtmOperationCancellationToken token, int functionId,
            FdtList<FunctionArgument> parameters, ProgressCallback progress)
        {
        }
    }
}
