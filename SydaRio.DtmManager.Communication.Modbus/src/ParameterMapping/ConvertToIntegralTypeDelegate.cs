/*
 * Signature for unpacking register words at a bit range into a value.
 */
namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{    
    public delegate TTargetType ConvertToTargetType<out TTargetType>(ushort[] rawData, int bitPosition, int bitLength);
}
