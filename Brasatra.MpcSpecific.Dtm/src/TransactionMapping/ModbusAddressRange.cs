/*
 * Holds a start and end Modbus address; FindCorrespondingParameterMappings treats both ends as
 * inclusive, so an end below the start matches nothing.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionMapping
{
    internal class ModbusAddressRange
    {
        public ModbusAddressRange(ushort startAddress, ushort endAddress)
        {
            this.StartAddress = startAddress;
            this.EndAddress = endAddress;
        }

        public ushort StartAddress { get; private set; }

        public ushort EndAddress { get; private set; }
    }
}
