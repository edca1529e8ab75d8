/*
 * Signature for packing a value into register words by bit range.
 */
namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    public delegate ushort[] ConvertFromTargetType<in TOriginalType>(TOriginalType value, int bitPosition, int bitLength); 
}
