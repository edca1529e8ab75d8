/*
 * Defines the one-byte action codes sent as data with function 104, and a byte-typed list of
 * coefficient type numbers.
 */
namespace Brasatra.MpcSpecific.Dtm.Model
{
    /// <summary>
    /// Each action is cast to a single byte when sent, so HotReset goes out as 0xFF.
    /// </summary>
    public enum ModbusActions
    {
        ZeroingPressure = 0,
        SetWP = 0xfd,
        RemoveWP = 0xfe,
        HotReset = 0xff
    }

    public enum CoefficientsTypes : byte
    {
        Damping = 0,
        USL = 1,
        LSL = 2,
        MinSpan = 3,
        URV = 4,
        LRV = 5,
        MaxWorkTemp = 6,
        MinWorkTemp = 7,
        AuxilaryCoefficients0 = 128,
        AuxilaryCoefficients1 = 129,
        AuxilaryCoefficients2 = 130,
        AuxilaryCoefficients3 = 131,
        AuxilaryCoefficients4 = 136,
        AuxilaryCoefficients5 = 137,
        AuxilaryCoefficients6 = 131
    }
}
