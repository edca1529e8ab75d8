/*
 * Holds the limits and switches used for Modbus bus mapping: the maximum number of I/Os and
 * registers per read or write request, whether mask write is treated as unsupported, and six
 * optimization flags. Each quantity is checked to lie between 1 and the matching
 * ModbusMappingConstants value, both in the constructor and in its setter; a failing value throws
 * ArgumentException without changing state. A new instance starts with all six optimization flags
 * on. SetOptimization switches them all at once, while the narrower setters change one or two.
 */
using System;
using System.Globalization;
namespace SydaRio.DtmManager.Communication.Modbus {
    
    class ModbusBusMappingConfiguration {
        /// <summary>
        /// Defaults are mask write assumed supported and every maximum set to its constant upper
        /// limit, which passes the range checks in the full constructor.
        /// </summary>
        public ModbusBusMappingConfiguration() : this(false, ModbusMappingConstants.ReadIOsMaximumQuantity, ModbusMappingConstants.ReadRegistersMaximumQuantity, ModbusMappingConstants.WriteIOsMaximumQuantity, ModbusMappingConstants.WriteRegistersMaximumQuantity) {}
        
        /// <summary>
        /// Same defaults as the parameterless constructor except for the mask-write flag.
        /// </summary>
        public ModbusBusMappingConfiguration(bool maskWriteNotSupport) : 
            this(maskWriteNotSupport, ModbusMappingConstants.ReadIOsMaximumQuantity, ModbusMappingConstants.ReadRegistersMaximumQuantity, ModbusMappingConstants.WriteIOsMaximumQuantity, ModbusMappingConstants.WriteRegistersMaximumQuantity) {}

        /// <summary>
        /// Validates all four quantities before assigning anything, so a failure leaves no partly
        /// set object. The checks run in the order read I/Os, read registers, write I/Os, write
        /// registers, and the first failure is reported with that parameter's name.
        /// </summary>
        public ModbusBusMappingConfiguration(bool maskWriteNotSupport, int readIOsMaximumQuantity,
            int readRegistersMaximumQuantity, int writeIOsMaximumQuantity, int writeRegistersMaximumQuantity) {
            
            // The accepted range is 1 to the constant inclusive: 0 or a negative value fails, the
            // constant itself passes, and the constant plus one fails.
            if (readIOsMaximumQuantity <= 0 || readIOsMaximumQuantity > ModbusMappingConstants.ReadIOsMaximumQuantity) {
                throw new ArgumentException(
                "The maximumQuantity should be within 1 ~ " +
                ModbusMappingConstants.ReadIOsMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "readIOsMaximumQuantity");
            }
            if (readRegistersMaximumQuantity <= 0 || readRegistersMaximumQuantity > ModbusMappingConstants.ReadRegistersMaximumQuantity) {
                throw new ArgumentException(
                "The maximumQuantity should be within 1 ~ " +
                ModbusMappingConstants.ReadRegistersMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "readRegistersMaximumQuantity");
            }
            if (writeIOsMaximumQuantity <= 0 || writeIOsMaximumQuantity > ModbusMappingConstants.WriteIOsMaximumQuantity) {
                throw new ArgumentException(
                "The maximumQuantity should be within 1 ~ " +
                ModbusMappingConstants.WriteIOsMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "writeIOsMaximumQuantity");
            }
            if (writeRegistersMaximumQuantity <= 0 || writeRegistersMaximumQuantity > ModbusMappingConstants.WriteRegistersMaximumQuantity) {
                throw new ArgumentException(
                "The maximumQuantity should be within 1 ~ " +
                ModbusMappingConstants.WriteRegistersMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "writeRegistersMaximumQuantity");
            }

            this.MaskWriteNotSupport = maskWriteNotSupport;
            this.ReadIOsMaximumQuantity = readIOsMaximumQuantity;
            this.ReadRegistersMaximumQuantity = readRegistersMaximumQuantity;
            this.WriteIOsMaximumQuantity = writeIOsMaximumQuantity;
            this.WriteRegistersMaximumQuantity = writeRegistersMaximumQuantity;
            // Optimization is not a constructor parameter, so every new configuration starts with
            // all six flags set to true.
            this.ReadDiscreteInputsOptimization = true;
            this.ReadCoilsOptimization = true;
            this.WriteCoilsOptimization = true;
            this.ReadInputRegistersOptimization = true;
            this.ReadHoldingRegistersOptimization = true;
            this.WriteHoldingRegistersOptimization = true;
        }

        #region Property
        
        /// <summary>
        /// The only property with a public setter and no validation, so callers can change it
        /// freely after construction.
        /// </summary>
        public bool MaskWriteNotSupport {
            get;
            set;
        }
        
        /// <summary>
        /// Changed only through the constructor or SetReadIOsMaximumQuantity, which keep it within
        /// 1 to ModbusMappingConstants.ReadIOsMaximumQuantity.
        /// </summary>
        public int ReadIOsMaximumQuantity {
            get;
            private set;
        }
        
        /// <summary>
        /// Kept within 1 to ModbusMappingConstants.ReadRegistersMaximumQuantity by the constructor
        /// and its setter.
        /// </summary>
        public int ReadRegistersMaximumQuantity {
            get;
            private set;
        }
        
        /// <summary>
        /// Kept within 1 to ModbusMappingConstants.WriteIOsMaximumQuantity by the constructor and
        /// its setter.
        /// </summary>
        public int WriteIOsMaximumQuantity {
            get;
            private set;
        }
        
        /// <summary>
        /// Kept within 1 to ModbusMappingConstants.WriteRegistersMaximumQuantity by the constructor
        /// and its setter.
        /// </summary>
        public int WriteRegistersMaximumQuantity {
            get;
            private set;
        }
        
        /// <summary>
        /// This and the five flags below can be changed only through the Set...Optimization methods
        /// of this class.
        /// </summary>
        public bool ReadDiscreteInputsOptimization {
            get;
            private set;
        }
    
        public bool ReadCoilsOptimization {
            get;
            private set;
        }
    
        public bool WriteCoilsOptimization {
            get;
            private set;
        }
    
        public bool ReadInputRegistersOptimization {
            get;
            private set;
        }
    
        public bool ReadHoldingRegistersOptimization {
            get;
            private set;
        }
    
        public bool WriteHoldingRegistersOptimization {
            get;
            private set;
        }
        #endregion Property
        
        /// <summary>
        /// Uses the same range rule as the constructor, but the exception names the parameter
        /// maximumQuantity. On failure the previous value stays.
        /// </summary>
        public void SetReadIOsMaximumQuantity(int maximumQuantity) {
            if (maximumQuantity <= 0 || maximumQuantity > ModbusMappingConstants.ReadIOsMaximumQuantity) {
                throw new ArgumentException(
                    "The maximumQuantity should be within 1 ~ " +
                    ModbusMappingConstants.ReadIOsMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "maximumQuantity");
            }
            this.ReadIOsMaximumQuantity = maximumQuantity;
        }
        /// <summary>
        /// For example, passing 0 throws and keeps the current register read limit, while passing
        /// the constant itself is stored.
        /// </summary>
        public void SetReadRegistersMaximumQuantity(int maximumQuantity) {
            if (maximumQuantity <= 0 || maximumQuantity > ModbusMappingConstants.ReadRegistersMaximumQuantity) {
                throw new ArgumentException(
                    "The maximumQuantity should be within 1 ~ " +
                    ModbusMappingConstants.ReadRegistersMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "maximumQuantity");
            }
            this.ReadRegistersMaximumQuantity = maximumQuantity;
        }
        /// <summary>
        /// Invalid input throws before assignment, so the write I/O limit is never left outside its
        /// range.
        /// </summary>
        public void SetWriteIOsMaximumQuantity(int maximumQuantity) {
            if (maximumQuantity <= 0 || maximumQuantity > ModbusMappingConstants.WriteIOsMaximumQuantity) {
                throw new ArgumentException(
                    "The maximumQuantity should be within 1 ~ " +
                    ModbusMappingConstants.WriteIOsMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "maximumQuantity");
            }
            this.WriteIOsMaximumQuantity = maximumQuantity;
        }
        /// <summary>
        /// Same pattern for the write register limit: validate against the constant, then assign.
        /// </summary>
        public void SetWriteRegistersMaximumQuantity(int maximumQuantity) {
            if (maximumQuantity <= 0 || maximumQuantity > ModbusMappingConstants.WriteRegistersMaximumQuantity) {
                throw new ArgumentException(
                    "The maximumQuantity should be within 1 ~ " +
                    ModbusMappingConstants.WriteRegistersMaximumQuantity.ToString(CultureInfo.InvariantCulture) + ".", "maximumQuantity");
            }
            this.WriteRegistersMaximumQuantity = maximumQuantity;
        }
        
        /// <summary>
        /// Only Disable turns the flags off; any other value, Enable included, turns all six on.
        /// The single-flag setters below work the other way round: they set true only for Enable
        /// and false for any other value.
        /// </summary>
        public void SetOptimization(ModbusOptimizationConfig optimizationConfig) {
            if (optimizationConfig == ModbusOptimizationConfig.Disable) {
                this.ReadDiscreteInputsOptimization = false;
                this.ReadCoilsOptimization = false;
                this.WriteCoilsOptimization = false;
                this.ReadInputRegistersOptimization = false;
                this.ReadHoldingRegistersOptimization = false;
                this.WriteHoldingRegistersOptimization = false;
            } else {
                this.ReadDiscreteInputsOptimization = true;
                this.ReadCoilsOptimization = true;
                this.WriteCoilsOptimization = true;
                this.ReadInputRegistersOptimization = true;
                this.ReadHoldingRegistersOptimization = true;
                this.WriteHoldingRegistersOptimization = true;
            }
        }
        
        /// <summary>
        /// Sets only the discrete-inputs read flag, to true when the argument equals Enable.
        /// </summary>
        public void SetDiscreteInputsOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.ReadDiscreteInputsOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        
        #region Coils
        /// <summary>
        /// Applies one setting to both coil flags by calling the read and write setters in turn.
        /// For example, Disable clears ReadCoilsOptimization and WriteCoilsOptimization and leaves
        /// the other four flags as they were.
        /// </summary>
        public void SetCoilsOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.SetReadCoilsOptimization(optimizationConfig);
            this.SetWriteCoilsOptimization(optimizationConfig);
        }
        
        public void SetReadCoilsOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.ReadCoilsOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        
        public void SetWriteCoilsOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.WriteCoilsOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        #endregion Coils
        
        #region Registers
        /// <summary>
        /// Input registers have only a read flag, so this changes a single flag.
        /// </summary>
        public void SetInputRegistersOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.ReadInputRegistersOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        
        /// <summary>
        /// Sets both holding-register flags, read then write, to the same value.
        /// </summary>
        public void SetHoldingRegistersOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.SetReadHoldingRegistersOptimization(optimizationConfig);
            this.SetWriteHoldingRegistersOptimization(optimizationConfig);
        }
        
        public void SetReadHoldingRegistersOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.ReadHoldingRegistersOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        
        /// <summary>
        /// Changes only the holding-register write flag. The read flag keeps its current value.
        /// </summary>
        public void SetWriteHoldingRegistersOptimization(ModbusOptimizationConfig optimizationConfig) {
            this.WriteHoldingRegistersOptimization = (optimizationConfig == ModbusOptimizationConfig.Enable);
        }
        #endregion Registers
    }
}
