/*
 * Holding-register read data with its own rule for when optimization is off. In that case the base
 * check always fails, because IsOptimizationEnabled returns false. A candidate can still join when
 * it starts in the current end register and its bits fit within 16. With optimization on, only the
 * base rule applies.
 */
using System;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal sealed class ReadHoldingRegistersRequestData : ReadRegistersRequestData
    {
        public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            if (!BusMappingConfig.ReadHoldingRegistersOptimization)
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

                // With end 40, a mapping at 40 with bit position 8 and length 8 sums to 16 and
                // joins. Length 9 sums to 17 and falls through to the base rule, which then
                // returns false.
                if ( mapping.Address == endAddress  && (mapping.BitPosition + mapping.BitLength <= 16 ) )
                {
                    return true;
                }
            }

            return base.IsSequentialParameterMapping(mapping);
        }

        protected override bool IsOptimizationEnabled()
        {
            return BusMappingConfig.ReadHoldingRegistersOptimization;
        }
    }
}
