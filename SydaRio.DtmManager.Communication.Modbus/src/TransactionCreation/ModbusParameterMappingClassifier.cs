/*
 * Splits one set of Modbus parameter mappings into four lists by mapping type: coils, discrete
 * inputs, holding registers and input registers. Each list is built on first read by filtering the
 * shared source with a type test and sorting it with the default comparer. The result is kept in
 * its field, and later reads return a read-only view of that same cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal class ModbusParameterMappingClassifier
    {
        /// <summary>
        /// Held by reference and filtered lazily, so a list reflects the source as it was when that
        /// list was first read; items added afterwards do not appear in an already built list.
        /// </summary>
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;

        /// <summary>
        /// Each list field stays null until its property is first read, and null marks that list as
        /// not yet built.
        /// </summary>
        private List<ModbusParameterMappingBase> _coilMappings = null;
        private List<ModbusParameterMappingBase> _discreteInputMappings = null;
        private List<ModbusParameterMappingBase> _holdingRegisterMappings = null;
        private List<ModbusParameterMappingBase> _inputRegisterMappings = null;

        public ModbusParameterMappingClassifier(IEnumerable<ModbusParameterMappingBase> mappings)
        {
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            _mappings = mappings;
        }

        public ReadOnlyCollection<ModbusParameterMappingBase> CoilParameterMappings
        {
            get
            {
                if (_coilMappings == null)
                {
                    _coilMappings = _mappings.Where(mapping => mapping is CoilParameterMapping).ToList();
                    // Sort with no comparer uses the mappings' own default ordering, so that
                    // ordering decides the order in which request grouping later walks the list.
                    _coilMappings.Sort();
                }

                return _coilMappings.AsReadOnly();
            }
        }

        public ReadOnlyCollection<ModbusParameterMappingBase> DiscreteInputParameterMappings
        {
            get
            {
                if (_discreteInputMappings == null)
                {
                    _discreteInputMappings = _mappings.Where(mapping => mapping is DiscreteInputParameterMapping).ToList();
                    _discreteInputMappings.Sort();
                }

                return _discreteInputMappings.AsReadOnly();
            }
        }

        public ReadOnlyCollection<ModbusParameterMappingBase> HoldingRegisterParameterMappings
        {
            get
            {
                if (_holdingRegisterMappings == null)
                {
                    // The type test is against a base class, so every subclass of it lands in this
                    // list.
                    _holdingRegisterMappings = _mappings.Where(mapping => mapping is HoldingRegisterParameterMappingBase).ToList();
                    _holdingRegisterMappings.Sort();
                }

                return _holdingRegisterMappings.AsReadOnly();
            }
        }

        public ReadOnlyCollection<ModbusParameterMappingBase> InputRegisterParameterMappings
        {
            get
            {
                if (_inputRegisterMappings == null)
                {
                    _inputRegisterMappings = _mappings.Where(mapping => mapping is InputRegisterParameterMappingBase).ToList();
                    _inputRegisterMappings.Sort();
                }

                return _inputRegisterMappings.AsReadOnly();
            }
        }
    }
}
