/*
 * Base for register services, where one mapping can span several 16-bit registers according to its
 * bit position and bit length. The end address is the last register touched by the last mapping.
 * The size check adds the registers a candidate would bring to the current span and hands the
 * total to the subclass limit.
 */
using System;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal abstract class RegisterRequestData : ModbusTransactionRequestData
    {
        protected abstract bool ExceedMaximumRegistersQuantity(Int32 totalRegistersQuantity);

        protected override UInt16 GetEndAddress()
        {
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "The ContainedMappings is empty."));
            }

            ModbusParameterMappingBase lastMapping = ContainedMappings[ContainedMappings.Count - 1];
            // Index of the last register, counted from the mapping's address. Bit position 8 with
            // length 16 gives 23 / 16 = 1, so the end is Address + 1. Bit position 0 with length
            // 16 gives 15 / 16 = 0.
            UInt16 registerQuantity = (UInt16)((lastMapping.BitPosition + lastMapping.BitLength - 1) / 16);
            return (UInt16)(lastMapping.Address + registerQuantity);
        }

        protected override Boolean IsExceedMaximumMemoryUnits(ModbusParameterMappingBase mapping)
        {
            Int32 totalRegisters = CalculateTotalRegisters(mapping);
            return ExceedMaximumRegistersQuantity(totalRegisters);
        }

        private Int32 CalculateTotalRegisters(ModbusParameterMappingBase mapping)
        {
            Int32 endAddress, startAddress;
            endAddress = GetEndAddress();
            startAddress = GetStartAddress();

            Int32 totalRegisters = endAddress - startAddress + 1;
            // Registers the candidate needs, rounded up. Bit position 4 with length 20 gives 24 /
            // 16 = 1 with 8 left over, so 2.
            Int32 registerQuantity = (mapping.BitPosition + mapping.BitLength) / 16;
            Int32 rest = (mapping.BitPosition + mapping.BitLength) % 16;
            if (rest != 0)
            {
                registerQuantity++;
            }

            // A candidate starting in the end register shares that register, so one is not counted
            // twice. Start 10 and end 12 give 3; a two-register candidate at 12 makes 4, while a
            // one-register candidate at 13 also makes 4.
            if (mapping.Address == endAddress)
            {
                totalRegisters = totalRegisters + registerQuantity - 1;
            }
            else
            {
                totalRegisters += registerQuantity;
            }

            return totalRegisters;

        }
    }
}
