/*
 * Coil reads are merged only when the configuration enables read-coils optimization.
 */
namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal sealed class ReadCoilsRequestData : ReadIOsRequestData
    {
        protected override bool IsOptimizationEnabled()
        {
            return BusMappingConfig.ReadCoilsOptimization;
        }
    }
}
