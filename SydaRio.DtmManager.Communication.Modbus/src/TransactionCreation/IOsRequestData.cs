/*
 * Base for coil and discrete-input request data, where each mapping takes exactly one address. The
 * end address is therefore the last mapping's address, and the size check counts addresses.
 * Subclasses supply only the quantity limit.
 */
using System;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal abstract class IOsRequestData : ModbusTransactionRequestData
    {
        protected override UInt16 GetEndAddress()
        {
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "The ContainedMappings is empty."));
            }

            // The end comes from the most recently added mapping, not from the highest address.
            ModbusParameterMappingBase lastMapping = ContainedMappings[ContainedMappings.Count - 1];
            return lastMapping.Address;
        }

        protected override Boolean IsExceedMaximumMemoryUnits(ModbusParameterMappingBase mapping)
        {
            // The count is computed from the mappings already contained; the candidate's own
            // address does not enter it.
            Int32 totalIOs = CalculateTotalIOs();
            return ExceedMaximumRegistersQuantity(totalIOs);
        }

        protected abstract bool ExceedMaximumRegistersQuantity(Int32 totalIOsQuantity);

        private Int32 CalculateTotalIOs()
        {
            Int32 endAddress, startAddress;
            endAddress = GetEndAddress();
            startAddress = GetStartAddress();

            Int32 totalIOs = endAddress - startAddress + 1;

            // One more is added for the candidate. For example, start 10 and end 14 give 5, then
            // 6, which is compared with the limit.
            totalIOs++;

            return totalIOs;
        }
    }
}
