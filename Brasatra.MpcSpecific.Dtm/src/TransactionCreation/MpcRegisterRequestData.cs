/*
 * Supplies the address arithmetic for register-based request data. A group's end address is the
 * last added mapping's address plus the further registers its bits reach. A mapping no longer fits
 * once the group would span more than 255 registers. Subclasses still supply the optimization
 * switch and ExceedMaximumRegistersQuantity.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System;
    using System.Linq;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using System.Globalization;


    internal abstract class MpcRegisterRequestData : MpcModbusTransactionRequestData
    {
        #region Protected Methods

        protected override ushort GetEndAddress()
        {
            if (this.ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ContainedMappings is empty."));
            }

            // The end is taken from the last added mapping, not from the highest address in the
            // group.
            ModbusParameterMappingBase mapping = this.ContainedMappings[this.ContainedMappings.Count - 1];
            // Example: a mapping at address 40 with BitPosition 8 and BitLength 16 ends at bit 23,
            // so the offset is 23/16 = 1 and the group ends at 41.
            ushort offset = (ushort)((mapping.BitPosition + mapping.BitLength - 1) / 16);
            return (ushort)(mapping.Address + offset);
        }

        protected override bool IsExceedMaximumMemoryUnits(ModbusParameterMappingBase mapping)
        {
            return this.CalculateTotalRegisters(mapping) > 255;
        }

        protected abstract bool ExceedMaximumRegistersQuantity(int totalRegistersQuantity);

        #endregion

        #region Private Methods

        private int CalculateTotalRegisters(ModbusParameterMappingBase mapping)
        {
            // Registers the group already spans; the count rounds the new mapping's bits up to
            // whole registers.
            int selfRegistersQuantity = this.GetEndAddress() - this.GetStartAddress() + 1;
            int remainRegistersQuantaty = (mapping.BitPosition + mapping.BitLength) / 16;
            if (((mapping.BitPosition + mapping.BitLength) % 16) != 0)
            {
                remainRegistersQuantaty++;
            }

            // A mapping that starts in the group's last register shares it, so that register is
            // counted once. Example: group ending at 10 holds 1 register, a mapping at 10 with
            // bits 8 to 15 keeps it 1, but one at 11 with 32 bits makes 3.
            if (mapping.Address == this.GetEndAddress())
            {
                selfRegistersQuantity = selfRegistersQuantity + remainRegistersQuantaty - 1;
            }
            else
            {
                selfRegistersQuantity = selfRegistersQuantity + remainRegistersQuantaty;
            }

            return selfRegistersQuantity;
        }
        #endregion
    }
}
