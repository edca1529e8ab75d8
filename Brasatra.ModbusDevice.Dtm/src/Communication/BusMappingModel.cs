/*
 * Fills the inherited Modbus bus-mapping model with parameter mappings supplied by the caller,
 * adding them in list order.
 */
using System.Collections.Generic;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace Brasatra.ModbusDevice.Dtm.Communication
{
   class BusMappingModel : ModbusBusMappingModel
    {
        /// <summary>
        /// Appends to Mappings without clearing what is already there; a null list throws when the
        /// loop starts.
        /// </summary>
        public void SetupBusMapping(IList<ModbusParameterMappingBase> mappings)
        {
            foreach (var mapping in mappings)
            {
                Mappings.Add(mapping);
            }
        }
    }
}
