/*
 * Two-valued switch; Enable is zero, so it is the enum's default value.
 */
namespace SydaRio.DtmManager.Communication.Modbus
{
    public enum ModbusOptimizationConfig
    {
        Enable = 0,
        Disable = 1
    }
}
