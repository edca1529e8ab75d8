/*
 * Discrete-input reads are merged only when the configuration enables their optimization.
 */
namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal sealed class ReadDiscreteInputsRequestData : ReadIOsRequestData
    {
        protected override bool IsOptimizationEnabled()
        {
            return BusMappingConfig.ReadDiscreteInputsOptimization;
        }
    }
}
