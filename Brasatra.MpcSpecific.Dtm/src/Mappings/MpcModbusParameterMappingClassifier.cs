using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
    /// <summary>
    /// A classifier for modbus parameter mappings.
    /// It classifies the parameter mappings in different register types (holding register, input register, etc.).
    /// </summary>
    internal class MpcModbusParameterMappingClassifier
    {
        // The parameter mappings.
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;

        // The coil parameter mappings.
        private List<ModbusParameterMappingBase> _coilMappings;

        // The discrete input parameter mappings.
        private List<ModbusParameterMappingBase> _discreteInputMappings;

        // The holding register parameter mappings.
        private List<ModbusParameterMappingBase> _holdingRegisterMappings;

        // The input register parameter mappings.
        private List<ModbusParameterMappingBase> _inputRegisterMappings;

        // The coefficients register parameter mappings.
        private List<ModbusParameterMappingBase> _coefficientsRegisterParameterMappings;

        /// <summary>
        /// Initializes a new instance of the <see cref="MpcModbusParameterMappingClassifier" /> class.
        /// </summary>
        /// <param name="mappings">The parameter mappings.</param>
        public MpcModbusParameterMappingClassifier(IEnumerable<ModbusParameterMappingBase> mappings)
        {
            // The sequence is kept as given and filtered lazily, on first access to each property.
            // Changes to the source before that first access are still picked up.
            _mappings = mappings;
        }

        /// <summary>
        /// Gets the holding register parameter mappings.
        /// </summary>
        /// <value>The holding register parameter mappings.</value>
        public ReadOnlyCollection<ModbusParameterMappingBase> HoldingRegisterParameterMappings
        {
            get
            {
                // The filtered list is built and sorted once and cached. Later changes to the
                // source are not seen.
                if (_holdingRegisterMappings == null)
                {
                    _holdingRegisterMappings =
                        _mappings.Where(mapping => mapping is HoldingRegisterParameterMappingBase).ToList();
                    // Sorting uses the mappings' own comparison. Request grouping walks the
                    // mappings in this order, so they need to come out sorted by address.
                    _holdingRegisterMappings.Sort();
                }

                // A read-only view is returned so callers cannot reorder or change the cached
                // list.
                return _holdingRegisterMappings.AsReadOnly();
            }
        }

        public ReadOnlyCollection<ModbusParameterMappingBase> CoefficientsRegisterParameterMappings
        {
            get
            {
                if (_coefficientsRegisterParameterMappings == null)
                {
                    // Coefficient mappings get their own list, separate from the holding-register
                    // mappings, so they can go through their own register-block handling.
                    _coefficientsRegisterParameterMappings =
                        _mappings.Where(mapping => mapping is CoefficientsParameterMappingBase).ToList();
                    _coefficientsRegisterParameterMappings.Sort();
                }

                return _coefficientsRegisterParameterMappings.AsReadOnly();
            }
        }
    }
}
