using System;
using System.Collections.Generic;

using Fdt.Dtm.CommonComponent.Contract;

using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
using SydaRio.DtmManager.Communication.Modbus.Logging;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus
{
    /// <summary>
    /// Defines the communication error codes which can be send as response on
    /// invalid requests.
    /// </summary>
    public class ModbusCommunicationErrorCode
    {
        #region Constants

        /// <summary>
        /// The requested function is not supported by the device.
        /// </summary>
        public static readonly byte InvalidFunctionCode = 0x01;

        /// <summary>
        /// The request contains an invalid data address.
        /// </summary>
        public static readonly byte InvalidDataAddress = 0x02;

        /// <summary>
        /// One or more values in the request are out of range.
        /// </summary>
        public static readonly byte InvalidDataValue = 0x03;

        /// <summary>
        /// Even though the request was syntactically and logically correct,
        /// the device failed to process the request.
        /// For example writing to a read-only parameter might cause this
        /// error code.
        /// </summary>
        public static readonly byte SlaveDeviceFailure = 0x04;

        /// <summary>
        /// An internal error occurred inside the DTM. This error code is not
        /// a standardized MODBUS error code. Instead it is used to communicate
        /// severe internal errors by throwing a ModbusCommunicationException
        /// back to the engineering tool.
        /// </summary>
        public static readonly byte OtherError = 255;

        #endregion Constants
    }

    /// <summary>
    /// Represents a base class for classes which provide all necessary
    /// information to perform a MODBUS bus mapping job.
    /// It contains mappings to map between FDT/DTM parameters and their
    /// bit representation within MODBUS transactions.
    /// </summary>
    public abstract class ModbusBusMappingModel : BusMappingModelBase
    {
        #region Fields

        /// <summary>
        /// Handed to each job by reference, so every job created by this model shares the same
        /// list.
        /// </summary>
        private readonly List<ModbusParameterMappingBase> _mappings =
                new List<ModbusParameterMappingBase>();
                
        /// <summary>
        /// One configuration shared by all jobs; changing it later also affects jobs already
        /// created.
        /// </summary>
        private readonly ModbusBusMappingConfiguration _busMappingConfig =
                new ModbusBusMappingConfiguration();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the all available parameter mappings.
        /// </summary>
        protected IList<ModbusParameterMappingBase> Mappings
        {
            get
            {
                return _mappings;
            }
        }

        /// <summary>
        /// Gets or sets the flag which indicates that the MODBUS "MASK WRITE REGISTER
        /// Function" is not a supported. So preread requests is required.
        /// </summary>
        protected bool MaskWriteNotSupport
        {
            // Setting this to true makes each job check for holding register writes that need a
            // preread of their neighbours.
            get
            {
                return _busMappingConfig.MaskWriteNotSupport;
            }
            set
            {
                _busMappingConfig.MaskWriteNotSupport = value;
            }
        }

        #endregion Properties

        #region Methods

        #region Bus Mapping Configuration

        /// <summary>
        /// Sets the maximum quantity of discrete inputs and coils
        /// (read PDU) within a single TransactionRequest.
        /// </summary>
        /// <param name="maximumQuantity">Quantity of IOs within a
        /// single read PDU.</param>
        protected void SetReadIOsMaximumQuantity(int maximumQuantity)
        {
            // The limits and optimization settings are held by the configuration and applied when
            // requests are created.
            _busMappingConfig.SetReadIOsMaximumQuantity(maximumQuantity);
        }

        /// <summary>
        /// Sets the maximum quantity of registers (input registers and
        /// holding registers) within a single TransactionRequest (read PDU).
        /// </summary>
        /// <param name="maximumQuantity">Quantity of registers within a
        /// single read PDU.</param>
        protected void SetReadRegistersMaximumQuantity(int maximumQuantity)
        {
            _busMappingConfig.SetReadRegistersMaximumQuantity(maximumQuantity);
        }

        /// <summary>
        /// Sets the maximum quantity of discrete inputs and coils
        /// within a single TransactionRequest (write PDU).
        /// </summary>
        /// <param name="maximumQuantity">Quantity of IOs within a
        /// single write PDU.</param>
        protected void SetWriteIOsMaximumQuantity(int maximumQuantity)
        {
            _busMappingConfig.SetWriteIOsMaximumQuantity(maximumQuantity);
        }

        /// <summary>
        /// Sets the maximum quantity of registers (input registers and
        /// holding registers) within a single TransactionRequest (write PDU).
        /// </summary>
        /// <param name="maximumQuantity">Quantity of registers within a
        /// single write PDU.</param>
        protected void SetWriteRegistersMaximumQuantity(int maximumQuantity)
        {
            _busMappingConfig.SetWriteRegistersMaximumQuantity(maximumQuantity);
        }

        /// <summary>
        /// Sets the optimization config for the entire bus mapping. This
        /// setting will be used for all mappings which does not have a
        /// corresponding function specific setting.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        protected void SetOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            // Serves as the fallback for any function that has no specific setting of its own.
            _busMappingConfig.SetOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all discrete input parameters.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetDiscreteInputsOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetDiscreteInputsOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all coil parameters.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetCoilsOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetCoilsOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all coil parameters at
        /// reading coils.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetReadCoilsOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetReadCoilsOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all coil parameters at
        /// writing coils.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetWriteCoilsOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetWriteCoilsOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all input register
        /// mappings.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetInputRegistersOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetInputRegistersOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all holding register mappings.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetHoldingRegistersOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetHoldingRegistersOptimization(optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all holding register mappings
        /// at reading holding registers.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetReadHoldingRegistersOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetReadHoldingRegistersOptimization(
                optimizationConfig);
        }

        /// <summary>
        /// Sets the optimization config for all holding register mappings
        /// at writing holding registers.
        /// </summary>
        /// <param name="optimizationConfig">Optimization configuration.
        /// </param>
        public void SetWriteHoldingRegistersOptimization(
            ModbusOptimizationConfig optimizationConfig)
        {
            _busMappingConfig.SetWriteHoldingRegistersOptimization(
                optimizationConfig);
        }

        #endregion Bus Mapping Configuration

        #region Parameter Mapping

        /// <summary>
        /// Creates a new CoilParameterMapping (0x01 Read Coils, 0x05 Write
        /// Single Coil, 0x0F Write Multiple Coils).
        /// </summary>
        /// <param name="parameterId">Id of the <see cref="Parameter" />.</param>
        /// <param name="address">MODBUS address.</param>
        /// <returns>A new CoilParameterMapping.</returns>
        public static CoilParameterMapping CreateCoilParameterMapping(string
            parameterId, ushort address)
        {
            // A coil is one bit at bit position 0, with length 1.
            return new CoilParameterMapping(
                parameterId, address, 0, 1);
        }

        /// <summary>
        /// Creates a new DiscreteInputParameterMapping (0x02 Read Discrete
        /// Inputs).
        /// </summary>
        /// <param name="parameterId">Id of the <see cref="Parameter" />.</param>
        /// <param name="address">MODBUS address.</param>
        /// <returns>A new DiscreteInputParameterMapping.</returns>
        public static DiscreteInputParameterMapping
            CreateDiscreteInputParameterMapping(string parameterId,
                                                            ushort address)
        {
            // A discrete input is one bit at bit position 0, with length 1; it can only be read.
            return new DiscreteInputParameterMapping(
                parameterId, address, 0, 1);
        }

        /// <summary>
        /// Creates a new HoldingRegisterParameterMapping (0x06 Write Single
        /// Register).
        /// </summary>
        /// <param name="parameterId">Id of the <see cref="Parameter" />.</param>
        /// <param name="address">MODBUS address.</param>
        /// <param name="bitPosition">First bit of the parameter.</param>
        /// <param name="bitLength">Number of bits of the parameter.</param>
        /// <param name="convertToTargetType">Method to convert the held
        /// physical byte value to the appropriate FDT/DTM value type.
        /// </param>
        /// <param name="convertFromTargetType">Method to convert the
        /// FDT/DTM value type to a physical byte value.</param>
        /// <returns>A new HoldingRegisterParameterMapping.</returns>
        public static HoldingRegisterParameterMapping<TValueType>
                CreateHoldingRegisterParameterMapping<TValueType>(
                    string parameterId,
                    ushort address,
                    int bitPosition, int bitLength,
                    ConvertToTargetType<TValueType> convertToTargetType,
                    ConvertFromTargetType<TValueType> convertFromTargetType)
        {
            // A bitLength under 16 means the device must combine this value with the other bits of
            // the register, and where mask write is not supported this leads to a preread.
            return new HoldingRegisterParameterMapping<TValueType>(
                parameterId, address, bitPosition, bitLength,
                convertToTargetType, convertFromTargetType);
        }

        /// <summary>
        /// Creates a new InputRegisterParameterMapping (0x04 Read Input
        /// Registers).
        /// </summary>
        /// <param name="parameterId">Id of the <see cref="Parameter" />.</param>
        /// <param name="address">MODBUS address.</param>
        /// <param name="bitPosition">First bit of the parameter.</param>
        /// <param name="bitLength">Number of bits of the parameter.</param>
        /// <param name="convertToTargetType">Method to convert the held
        /// physical byte value to the appropriate FDT/DTM value type.
        /// </param>
        /// <returns>A new InputRegisterParameterMapping.</returns>
        public static InputRegisterParameterMapping<TValueType>
                        CreateInputRegisterParameterMapping<TValueType>(
                                    string parameterId,
                                    ushort address,
                                    int bitPosition,
                                    int bitLength,
                                    ConvertToTargetType<TValueType>
                                                        convertToTargetType)
        {
            // No conversion back is given, since input registers are read only.
            return new InputRegisterParameterMapping<TValueType>(
                parameterId, address, bitPosition, bitLength,
                convertToTargetType);
        }

        #endregion Parameter Mapping

        #endregion Methods

        #region BusMappingModelBase overloads

        /// <summary>
        /// Creates a new instance of the <see cref="ModbusBusMappingJob" />.
        /// </summary>
        /// <param name="basicInitData">Basic data to initialize the
        /// <see cref="BusMappingJobBase"/>.</param>
        /// <returns>The newly created <see cref="ModbusBusMappingJob" />.</returns>
        public override BusMappingJobBase CreateBusMappingJob(
            BusMappingJobBasicInitData basicInitData)
        {
            // The job gets the model's own list and configuration, not copies.
            return new ModbusBusMappingJob(
                                    basicInitData, _mappings, _busMappingConfig);
        }

        /// <see cref="BusMappingModelBase.CreateBusMappingLogger" />
        public override IBusMappingLogger CreateBusMappingLogger(
            string dtmRootPath, Guid dtmSystemTag)
        {
            BusMappingLogger busMappingLogger = base.BusMappingLogger;

            // The logger is created once and stored on the base class, so later calls return the
            // same instance and ignore their arguments.
            if (busMappingLogger == null)
            {
                // Set the owner of shared BusMappingLogger instance.
                busMappingLogger = new ModbusMappingLogger(
                    dtmRootPath, dtmSystemTag);
                base.BusMappingLogger = busMappingLogger;
            }

            return busMappingLogger;
        }

        #endregion BusMappingModelBase overloads
    }
}
