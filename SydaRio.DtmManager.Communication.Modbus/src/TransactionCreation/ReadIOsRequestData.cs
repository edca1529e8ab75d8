/*
 * Caps coil and discrete-input reads at ReadIOsMaximumQuantity; a count equal to the limit is
 * still allowed.
 */
using System;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal abstract class ReadIOsRequestData : IOsRequestData
    {
        protected override Boolean ExceedMaximumRegistersQuantity(Int32 totalIOsQuantity)
        {
            return totalIOsQuantity > BusMappingConfig.ReadIOsMaximumQuantity;
        }
    }
}
