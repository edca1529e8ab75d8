using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using SydaRio.DtmManager.FdtIntegration;

namespace Brasatra.ModbusDevice.Dtm.Functions
{
    ///<summary>
    /// 	<para>命令功能的命令。</para>
    ///</summary>
    public class CommandFunctionProvider :  CommandFunctionBase
    {
        #region constructors and destructor

        ///<summary>
        ///	<para>构造函数命令。</para>
        ///</summary>
        public CommandFunctionProvider(DeviceModelBase deviceModel) : base(deviceModel, DtmOperationExecutionType.Unknown) { }

        #endregion
        #region methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="functionId">The function id.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="progress">The progress.</param>
        protected override void ExecuteCommand(ManualDtmOperation<FunctionResult> operation, DtmOperationCancellationToken token, int functionId, FdtList<FunctionArgument> parameters, ProgressCallback progress)
        {

            
           
        }

        #endregion
    }
}
