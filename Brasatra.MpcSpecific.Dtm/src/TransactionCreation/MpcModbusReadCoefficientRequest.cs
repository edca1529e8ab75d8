/*
 * Holds a Modbus private request plus the start address and quantity of a coefficient read;
 * StartAddress and Quantity are required data-contract members.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System.Runtime.Serialization;

    using Fdt.Communication.Modbus;

    [DataContract]
    public class MpcModbusReadCoefficientRequest : ModbusPrivateRequest
    {
        public MpcModbusReadCoefficientRequest()
        {
        }

        public MpcModbusReadCoefficientRequest(byte[] privateRequest, ushort startAddress, ushort quantity)
        {
            base.PrivateRequest = privateRequest;
            this.StartAddress = startAddress;
            this.Quantity = quantity;
        }

        /// <summary>
        /// Not a DataMember and not set by the constructors, so it is 0 unless assigned;
        /// MpcReadCoefficientResponseMapper takes its start address from here.
        /// </summary>
        public ushort Address
        {
            get; set;
        }

        [DataMember(IsRequired = true)]
        public ushort StartAddress { get; set; }

        [DataMember(IsRequired = true)]
        public ushort Quantity { get; set; }
    }
}
