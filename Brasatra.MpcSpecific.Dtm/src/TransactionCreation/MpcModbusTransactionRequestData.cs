namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System.Collections.Generic;
    using System;    
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;    
    using System.Globalization;

    /// <summary>
    /// The transaction request data contained <see cref="ModbusParameterMappingBase"/> list.
    /// </summary>    
    internal abstract class MpcModbusTransactionRequestData
    {
        #region Fields

        private readonly List<ModbusParameterMappingBase> _containedMappings;

        #endregion

        #region Constructors
        protected MpcModbusTransactionRequestData()
        {
            this._containedMappings = new List<ModbusParameterMappingBase>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The full mapping set of the device, which is separate from the mappings contained in
        /// this group.
        /// </summary>
        public IEnumerable<ModbusParameterMappingBase> Mappings { get; set; }
        protected IList<ModbusParameterMappingBase> ContainedMappings
        {
            get
            {
                return this._containedMappings;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the <see cref="ModbusParameterMappingBase"/>.
        /// </summary>
        /// <param name="mapping">The <see cref="ModbusParameterMappingBase"/>.</param>
        public void Add(ModbusParameterMappingBase mapping)
        {
            this._containedMappings.Add(mapping);
        }

        /// <summary>
        /// Gets the Modbus transaction quantity.
        /// </summary>
        /// <returns>The Modbus transaction quantity.</returns>
        public ushort GetQuantity()
        {
            // Both calls throw if the group is empty, so a quantity is only defined for a
            // non-empty group.
            ushort endAddress = this.GetEndAddress();
            ushort startAddress = this.GetStartAddress();
            return (ushort)(endAddress - startAddress + 1);
        }

        /// <summary>
        /// Gets the start address of the transaction.
        /// </summary>
        /// <returns>The start address of the transaction.</returns>
        /// <exception cref="ArgumentException">The parameter mappings is empty.</exception>
        public ushort GetStartAddress()
        {
            if (this._containedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "mappings is empty."));
            }

            // The start address is taken from the first added mapping, so mappings must be added
            // in ascending address order.
            return this._containedMappings[0].Address;
        }

        /// <summary>
        /// Checks whether the mapping is a sequence mapping based on the end address, and maximum register quantity.
        /// </summary>
        /// <param name="mapping">The mapping to be checked.</param>
        /// <returns>true if the mapping is a sequence mapping; otherwise false.</returns>
        /// <exception cref="ArgumentNullException">The argument <paramref name="mapping"/> is null.</exception>
        public virtual bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            if (mapping == null)
            {
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "mapping."));
            }

            // An empty group never accepts a mapping as sequential.
            if (this._containedMappings.Count <= 0)
            {
                return false;
            }

            ushort endAddress = this.GetEndAddress();
            // All three conditions must hold. Because every subclass shown returns false from
            // IsOptimizationEnabled, every mapping starts a new group.
            return (mapping.Address <= endAddress + 1) && !this.IsExceedMaximumMemoryUnits(mapping) && this.IsOptimizationEnabled();
        }

        /// <summary>
        /// Gets the collection of the request data.
        /// </summary>
        /// <returns>The collection of the request data.</returns>
        public virtual IEnumerable<MpcModbusTransactionRequestData> GetRequestData()
        {
            // By default a group produces itself as its only request data.
            return new List<MpcModbusTransactionRequestData> { this };
        }

        #endregion

        #region Protected Methods

        protected void AddRange(IEnumerable<ModbusParameterMappingBase> mappings)
        {
           this._containedMappings.AddRange(mappings);
        }
        #endregion

        #region Abstract Methods

        protected abstract ushort GetEndAddress();
        protected abstract bool IsExceedMaximumMemoryUnits(ModbusParameterMappingBase mapping);
        protected abstract bool IsOptimizationEnabled();

        #endregion
    }
}
