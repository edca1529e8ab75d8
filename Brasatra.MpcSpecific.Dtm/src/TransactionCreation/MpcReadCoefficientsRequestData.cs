/*
 * Read-coefficients request data that keeps the register addressing and 255-register limit of its
 * bases but turns optimization off, so every coefficient mapping gets its own read request.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;        
    
    internal class MpcReadCoefficientsRequestData : MpcReadRegistersRequestData
    {
        #region Public Methods

        public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            return base.IsSequentialParameterMapping(mapping);
        }

        protected override bool IsOptimizationEnabled()
        {
            return false;
        }

        #endregion
                
    }
}
