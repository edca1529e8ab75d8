/*
 * Caps register reads at ReadRegistersMaximumQuantity; a total equal to the limit still passes.
 */
using System;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal abstract class ReadRegistersRequestData : RegisterRequestData
    {
        protected override Boolean ExceedMaximumRegistersQuantity(Int32 totalRegistersQuantity)
        {
            return totalRegistersQuantity > BusMappingConfig.ReadRegistersMaximumQuantity;
        }
    }
}
