/*
 * Gathers the parameter mappings that one Modbus request will cover and derives its start address,
 * end address and quantity from them. The first mapping added gives the start. Subclasses give the
 * end address, the per-service size limit and the optimization switch. Callers ask
 * IsSequentialParameterMapping whether a candidate may join before calling Add. Subclass checks
 * read BusMappingConfig, so it must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal abstract class ModbusTransactionRequestData
    {
        public ModbusBusMappingConfiguration BusMappingConfig { get; set; }
        public IEnumerable<ModbusParameterMappingBase> Mappings { get; set; }

        protected abstract UInt16 GetEndAddress();

        protected abstract bool IsExceedMaximumMemoryUnits(ModbusParameterMappingBase mapping);

        protected abstract bool IsOptimizationEnabled();

        /// <summary>
        /// Insertion order matters: index 0 is the start address and the last entry drives the end
        /// address.
        /// </summary>
        private readonly List<ModbusParameterMappingBase> _containedMappings;
        protected IList<ModbusParameterMappingBase> ContainedMappings
        {
            get
            {
                return _containedMappings;
            }
        }

        protected ModbusTransactionRequestData()
        {
            _containedMappings = new List<ModbusParameterMappingBase>();
        }

        public void Add(ModbusParameterMappingBase mapping)
        {
            _containedMappings.Add(mapping);
        }

        /// <summary>
        /// Inclusive span: start 100 and end 103 give 4. Throws ArgumentException while no mapping
        /// is contained.
        /// </summary>
        public UInt16 GetQuantity()
        {
            UInt16 endAddress = GetEndAddress();
            UInt16 startAddress = GetStartAddress();

            return (UInt16)(endAddress - startAddress + 1);
        }

        public UInt16 GetStartAddress()
        {
            if (_containedMappings.Count > 0)
            {
                return _containedMappings[0].Address;
            }

            throw new ArgumentException(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "mappings is empty."));
        }

        /// <summary>
        /// A candidate joins only if its address is at most one past the current end, so overlaps
        /// and direct neighbours pass but gaps do not. The size limit must hold and optimization
        /// must be enabled. With end 20, an address of 21 passes and 22 fails. An empty instance
        /// always answers false.
        /// </summary>
        public virtual bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            if (mapping == null)
            {
                throw new ArgumentNullException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "mapping.")); 
            }

            if (_containedMappings.Count <= 0)
            {
                return false;
            }

            UInt16 endAddress = GetEndAddress();

            // endAddress + 1 is computed as Int32, so an end of 65535 does not wrap to 0.
            Boolean isSequential = (mapping.Address <= endAddress + 1);
            Boolean exeedQuantity = IsExceedMaximumMemoryUnits(mapping);

            return (isSequential && !exeedQuantity && IsOptimizationEnabled());
        }

        /// <summary>
        /// By default the instance is its own single request; subclasses may override to return
        /// several.
        /// </summary>
        public virtual IEnumerable<ModbusTransactionRequestData> GetRequestData()
        {
            return new List<ModbusTransactionRequestData> {this};
        }

        /// <summary>
        /// Appends in the given order, so the first element becomes the start address if the list
        /// was empty.
        /// </summary>
        protected void AddRange(IEnumerable<ModbusParameterMappingBase> mappings)
        {
            _containedMappings.AddRange(mappings);
        }
    }
}
