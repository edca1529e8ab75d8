/*
 * Input-register read data with the same rule as holding registers. When optimization is off, the
 * base check always fails. A candidate still joins if it starts in the current end register and
 * its bit position plus bit length is at most 16. With optimization on, the base rule alone
 * decides.
 */
using System;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal sealed class ReadInputRegistersRequestData : ReadRegistersRequestData
    {
        public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            if (!BusMappingConfig.ReadInputRegistersOptimization)
            {
                if (mapping == null)
                {
                    throw new ArgumentNullException(
                        String.Format(
                            CultureInfo.InvariantCulture,
                            "mapping."));
                }

                if (ContainedMappings.Count <= 0)
                {
                    return false;
                }

                UInt16 endAddress = GetEndAddress();

                // With end 7, a mapping at 7 with bit position 0 and length 16 joins; bit position
                // 4 with length 16 sums to 20 and does not.
                if (mapping.Address == endAddress && (mapping.BitPosition + mapping.BitLength <= 16))
                {
                    return true;
                }

            }

            return base.IsSequentialParameterMapping(mapping);
        }

        protected override bool IsOptimizationEnabled()
        {
            return BusMappingConfig.ReadInputRegistersOptimization;
        }
    }
}
