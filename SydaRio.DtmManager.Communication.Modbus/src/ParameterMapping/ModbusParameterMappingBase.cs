/*
 * Binds a parameter id to a Modbus register address and a bit range inside it, and checks in the
 * constructor that the value either fits inside one 16-bit register or fills whole registers
 * starting at bit 0. Equality needs the same runtime type and all four fields to match, while
 * ordering looks only at address and then bit position. A mapping that compares as 0 to another
 * may therefore still be unequal to it. SetErrorInfo finds the mapped parameter through the
 * parameter access by its id and writes error details onto it.
 */
namespace SydaRio.DtmManager.Communication.Modbus.ParameterMapping
{
    using System;
    using System.Globalization;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using SydaRio.DtmManager.Parameter.Types;

    public abstract class ModbusParameterMappingBase : IComparable<ModbusParameterMappingBase>, IEquatable<ModbusParameterMappingBase>
    {
        /// <summary>
        /// Property id that SetErrorInfo writes the error text to, only when the parameter has that
        /// property.
        /// </summary>
        private const ushort ErrorInformationPropertyId = 14;

        /// <summary>
        /// Property id of the boolean flag that SetErrorInfo sets to true, only when the parameter
        /// has that property.
        /// </summary>
        private const ushort IsRealizablePropertyId = 6;

        /// <summary>
        /// Checks run in order: id, bit position, bit length, then the combination, so the first
        /// failing rule decides which exception is thrown. The bit length check tests the runtime
        /// type of this, which is already the derived type while the base constructor runs.
        /// </summary>
        protected ModbusParameterMappingBase(string parameterId, ushort address, int bitPosition, int bitLength)
        {
            if (string.IsNullOrEmpty(parameterId))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Argument parameterId can't be null or empty."),
                    "parameterId");
            }

            if (!IsValidBitPosition(bitPosition))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "The bitPosition should be within 0 ~ 15."),
                    "bitPosition");
            }

            if (!IsValidBitLength(bitLength))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Invalid bitLength."),
                    "bitLength");
            }

            // Examples: position 4 with length 8 ends at 12 and is accepted; position 0 with
            // length 32 fills two registers and is accepted; position 8 with length 16 crosses a
            // register boundary and throws.
            if (!IsCorrectParameterMapping(bitPosition, bitLength))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Invalid combination of bitPosition and bitLength. The parameter should either can be accommodated in one register or fully occupies multiple of registers."));
            }

            Address = address;
            ParameterId = parameterId;
            BitPosition = bitPosition;
            BitLength = bitLength;
        }

        public string ParameterId { get; private set; }

        public ushort Address { get; private set; }

        public int BitPosition { get; private set; }

        public int BitLength { get; private set; }

        /// <summary>
        /// Two null operands are equal, and a null left operand never equals a non-null right one;
        /// otherwise Equals decides.
        /// </summary>
        public static bool operator ==(ModbusParameterMappingBase leftOperand, ModbusParameterMappingBase rightOperand)
        {
            if (ReferenceEquals(leftOperand, null))
            {
                return ReferenceEquals(rightOperand, null);
            }

            return leftOperand.Equals(rightOperand);
        }

        public static bool operator !=(ModbusParameterMappingBase leftOperand, ModbusParameterMappingBase rightOperand)
        {
            return !(leftOperand == rightOperand);
        }

        public static bool operator >(ModbusParameterMappingBase leftOperand, ModbusParameterMappingBase rightOperand)
        {
            return Compare(leftOperand, rightOperand) > 0;
        }

        public static bool operator <(ModbusParameterMappingBase leftOperand, ModbusParameterMappingBase rightOperand)
        {
            return Compare(leftOperand, rightOperand) < 0;
        }

        /// <summary>
        /// Null sorts before any mapping, and two nulls or the same reference compare as 0.
        /// </summary>
        public static int Compare(ModbusParameterMappingBase leftOperand, ModbusParameterMappingBase rightOperand)
        {
            if (ReferenceEquals(leftOperand, rightOperand))
            {
                return 0;
            }

            if (ReferenceEquals(leftOperand, null))
            {
                return -1;
            }

            return leftOperand.CompareTo(rightOperand);
        }

        /// <summary>
        /// An id that the parameter access does not know is ignored without error. The casts throw
        /// InvalidCastException if the objects do not implement the browser or accessor interfaces.
        /// The flag is set to true whatever text is passed.
        /// </summary>
        public void SetErrorInfo(string errorInfo, IParameterAccess parameterAccess)
        {
            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            IParameter parameter = ((IParameterBrowser)parameterAccess).GetParameter(ParameterId);
            if (parameter == null)
            {
                return;
            }

            if (((IPropertyAccessor)parameter).HasProperty(ErrorInformationPropertyId))
            {
                ((IPropertyAccessor)parameter).SetProperty<string>(ErrorInformationPropertyId, errorInfo);
            }

            if (((IPropertyAccessor)parameter).HasProperty(IsRealizablePropertyId))
            {
                ((IPropertyAccessor)parameter).SetProperty<bool>(IsRealizablePropertyId, true);
            }
        }
        
        public override bool Equals(object obj)
        {
            ModbusParameterMappingBase other = obj as ModbusParameterMappingBase;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        /// Equal mappings share all four hashed fields, so they always produce equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return ParameterId.GetHashCode() ^ Address ^ BitPosition ^ BitLength;
        }

        public bool Equals(ModbusParameterMappingBase other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Mappings of different derived types never compare equal, even with identical fields.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            if (!this.ParameterId.Equals(other.ParameterId))
            {
                return false;
            }

            if (this.Address != other.Address)
            {
                return false;
            }

            if (this.BitPosition != other.BitPosition)
            {
                return false;
            }

            if (this.BitLength != other.BitLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Orders by address, then bit position. ParameterId and BitLength are ignored, so two
        /// different parameters at address 3 and bit 0 compare as 0.
        /// </summary>
        public int CompareTo(ModbusParameterMappingBase other)
        {
            if (other == null)
            {
                return 1;
            }

            if (this.Address > other.Address)
            {
                return 1;
            }

            if (this.Address < other.Address)
            {
                return -1;
            }

            if (this.BitPosition > other.BitPosition)
            {
                return 1;
            }

            if (this.BitPosition < other.BitPosition)
            {
                return -1;
            }

            return 0;
        }
        
        private bool IsValidBitPosition(int bitPosition)
        {
            if (bitPosition < 0 || bitPosition > 15)
            {
                return false;
            }

            return true;
        }

        private bool IsValidBitLength(int bitLength)
        {
            if (bitLength <= 0)
            {
                return false;
            }

            // Coils and discrete inputs hold a single bit, so any other length is rejected for
            // them.
            if (this is CoilParameterMapping || this is DiscreteInputParameterMapping)
            {
                if (bitLength != 1)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsCorrectParameterMapping(int bitPosition, int bitLength)
        {
            if (DoesOccupyMoreThanOneRegister(bitPosition, bitLength) &&
                DoesNotFullyOccupyMultipleRegisters(bitPosition, bitLength))
            {
                return false;
            }

            return true;
        }

        private bool DoesOccupyMoreThanOneRegister(int bitPosition, int bitLength)
        {
            // Example: position 12 with length 4 ends exactly at 16 and still counts as one
            // register.
            return bitPosition + bitLength > 16;
        }

        /// <summary>
        /// Returns true unless the range starts at bit 0 and ends on a 16-bit boundary. Example:
        /// position 0 with length 20 leaves 20 % 16 = 4, so it returns true.
        /// </summary>
        private bool DoesNotFullyOccupyMultipleRegisters(int bitPosition, int bitLength)
        {
            if (bitPosition != 0)
            {
                return true;
            }

            int remainder = (bitPosition + bitLength) % 16;
            if (remainder != 0)
            {
                return true;
            }

            return false;
        }
    }
}
