namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
extern alias fdt;
using fdt::Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Communication.Modbus.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

/// <summary>
/// Class defines the modbus transaction request data of modbus write holding registers request.
/// </summary>
[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "will be disposed in the base class to release this rsource.")]
internal sealed class WriteHoldingRegistersRequestData : RegisterRequestData
{
    /// <summary>
    /// Define the supported modbus request types for write holing registers request.
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// Indicates to call modbus function Mask Write Register to write the value and mask into registers.
        /// </summary>
        /// <remarks>
        /// Modbus function Mask Write Register can only write the value and mask into one register.
        /// </remarks>
        MaskWriteRegisterRequest,

        /// <summary>
        /// Indicates to call modbus function Write Single Register to write a value into the register.
        /// </summary>
        WriteSingleRegisterRequest,

        /// <summary>
        /// Indicates to call modbus function Write Multiple Registers to write a range of values to the registers.
        /// </summary>
        WriteMultipleRegistersRequest
    }

    /// <summary>
    /// Gets the proper request type according to the mapping's properties.
    /// </summary>
    /// <returns>The request type.</returns>
    /// <exception cref="ArgumentException">Mapping is empty.</exception>
    public RequestType GetRequestType()
    {
        // An empty request has no start or end register, so every public entry point rejects it
        // before computing addresses.
        if (ContainedMappings.Count <= 0)
        {
            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
        }

        ushort startAddress = GetStartAddress();
        ushort endAddress = GetEndAddress();

        //if startAddress == endAddress indicates only one register is in request rage,
        //then use Write Single Register or Mask Write Register.
        if (startAddress == endAddress)
        {
            // Devices flagged as not supporting Mask Write always get a plain single-register
            // write, even when the mappings leave bits of the register unused.
            if (BusMappingConfig.MaskWriteNotSupport)
            {
                return RequestType.WriteSingleRegisterRequest;
            }
            var firstMapping = ContainedMappings[0];
            // The sum only equals 16 with position 0 when the contained mappings together cover
            // the whole register, e.g. two 8-bit mappings at positions 0 and 8.
            int totalBitLength = ContainedMappings.Sum(
                mapping => mapping.BitLength);
            //indicates the mapping can occupies whole register directly
            //like "BitPosition=0;BitLength=16"
            if (firstMapping.BitPosition == 0 && totalBitLength == 16)
            {
                return RequestType.WriteSingleRegisterRequest;
            }
            // Anything less than a full register, such as one 4-bit mapping at position 4, must
            // use a mask so the device keeps the other 12 bits.
            return RequestType.MaskWriteRegisterRequest;
        }
            // Two or more registers in range always use Write Multiple Registers, regardless of
            // bit coverage.
            return RequestType.WriteMultipleRegistersRequest;
    }
 
    /// <summary>
    /// Gets the register values of mappings in the request range.
    /// </summary>
    /// <returns>
    /// The register values of mappings.
    /// </returns>
    /// <param name="parameterAccess">Access interface for parameter.</param>
    /// <exception cref="ArgumentException">Mapping is empty.</exception>
    public ushort[] GetValue(
        SydaRio.DtmManager.Parameter.ParameterAccess.IParameterAccess parameterAccess)
    {
        if (ContainedMappings.Count <= 0)
        {
            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
        }

        ushort startAddress = GetStartAddress();
        ushort endAddress = GetEndAddress();
        // Address arithmetic is done in int, so a range such as 10..12 gives 3 registers and 6
        // bytes below.
        int totalRegistersQuantity = endAddress - startAddress + 1;
            
        //uses byte array to store the value and mask of mappings.
        byte[] bitArray = new byte[2 * totalRegistersQuantity];

        foreach (var modbusMapping in ContainedMappings)
        {
            // Only holding-register mappings can supply register values; any other mapping type
            // aborts the whole request.
            var holdingregisterMapping =
                modbusMapping as HoldingRegisterParameterMappingBase;
            if (holdingregisterMapping == null)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The type of mapping is not Holding Register parameter mapping."));
            }

            ushort[] registerValues = holdingregisterMapping.GetValue(parameterAccess);

            int registerOffset = modbusMapping.Address - startAddress; 
            // Each register spans 16 bits, so a mapping at start+2 with BitPosition 3 lands at bit
            // 35 of the buffer.
            int bitPosition = registerOffset * 16;
            bitPosition += modbusMapping.BitPosition;
            // The source value is read from its own BitPosition, so the mapping's bits keep the
            // same position inside the register.
            int offset = modbusMapping.BitPosition;
            byte[] sourceByteArray =
                DataTypeConverter.ConvertUshortArrayToByteArray(registerValues);
            BitOperations.InsertByteData(
                sourceByteArray,
                bitArray,
                offset,
                bitPosition,
                modbusMapping.BitLength);
        }

        return DataTypeConverter.ConvertByteArrayToUshortArray(bitArray);
    }

    /// <summary>
    /// Gets the mask data for modbus function Mask Write Register.
    /// </summary>
    /// <returns>The And Mask data.</returns>
    public ushort GetAndMaskData()
    {
        var requestType = GetRequestType();
        // The AND mask only has meaning for a mask request; calling it for any other request type
        // throws.
        if (requestType != RequestType.MaskWriteRegisterRequest)
        {
            throw new ArgumentException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "It is wrong that request type is not mask request type."));
        }
        ushort returnValue = 0;
        //Defines the max quantity of 16-bit ushort is 16,
        for (int bit = 0; bit < 16; bit++)
        {
            // Bits owned by a mapping get 0 so the device clears them before the OR value is
            // applied; unowned bits get 1 so they are kept, e.g. one mapping at bits 4..7 gives
            // 0xFF0F.
            int intBit = IsMappingPosition(bit) ? 0 : 1;
            returnValue |= (ushort)(intBit << bit);
        }

        return returnValue;
    }

    /// <summary>
    /// Gets request data list according to the properties of parameter mapping or parameter mappings.
    /// </summary>
    /// <returns>The request data list.</returns>
    public override IEnumerable<ModbusTransactionRequestData> GetRequestData()
    {
        // Checked here so an empty request fails before the request type is chosen.
        if (ContainedMappings.Count <= 0)
        {
            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
        }
        var requestType = GetRequestType();
        if (requestType == RequestType.MaskWriteRegisterRequest)
        {
            //mask write request only contains one register, doesn't need to merge,
            //just returns itself.
            return base.GetRequestData();
        }
        else if (requestType == RequestType.WriteSingleRegisterRequest)
        {
            // A single-register write replaces all 16 bits, so the other mappings of that register
            // are pulled in first.
            return this.GetWriteSingleRegisterRequestData();
        }
        else
        {
            return this.GetWriteMultipleRegistersRequestData();
        }
    }

    /// <summary>
    /// Judges whether the parameter mapping is sequential to the requset range.
    /// </summary>
    /// <param name="mapping">The parameter mapping to be checked.</param>
    /// <returns>True means the mapping is sequential to the requset range;
    /// otherwise, the mapping is unsequential.</returns>
    public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
    {
        // With mask write unavailable and optimization off, a mapping that fits inside the last
        // register joins this request, so its register can be written whole together with its
        // neighbours.
        if (BusMappingConfig.MaskWriteNotSupport &&
            !BusMappingConfig.WriteHoldingRegistersOptimization)
        {
            if (mapping == null)
            {
                // The message passed here becomes the exception's parameter name.
                throw new
                    ArgumentNullException(
                    string.Format(CultureInfo.InvariantCulture, "mapping."));
            }
            if (ContainedMappings.Count <= 0)
            {
                return false;
            }
            //check if the mapping occupies bits within the last register
            //of the request range.
            ushort endAddress = GetEndAddress();
            if (mapping.Address == endAddress &&
                mapping.BitPosition + mapping.BitLength <= 16)
            {
                return true;
            }
        }

        return base.IsSequentialParameterMapping(mapping);
    }

    /// <summary>
    /// Judges if the total registers quantity exceeds the maximum registers quantity.
    /// </summary>
    /// <param name="totalRegistersQuantity">Indicates the total registers quantity</param>
    /// <returns>True means the total registers quantity exceeds the maximum registers
    /// quantity; otherwise return false.</returns>
    protected override bool ExceedMaximumRegistersQuantity(int totalRegistersQuantity)
    {
        return totalRegistersQuantity > BusMappingConfig.WriteRegistersMaximumQuantity;
    }

    /// <summary>
    /// Gets if this optimization is enable.
    /// </summary>
    /// <returns>
    /// True means enabled; else return false.
    /// </returns>
    protected override bool IsOptimizationEnabled()
    {
        return BusMappingConfig.WriteHoldingRegistersOptimization;
    }

    /// <summary>
    /// Judges whether the register of the specified address is not fully occupies.
    /// </summary>
    /// <param name="address">The specified address.</param>
    /// <returns>True means the register of the specified does not fully occupied;
    /// otherwise return false.</returns>
    private bool IsRegisterNotFullyOccupied(int address)
    {
        var pramterMappings = this.GetParameterMappings(address);
        // An address with no mappings counts as occupied so it never forces a split.
        if (pramterMappings.Count <= 0)
        {
            return false;
        }
        // The modulo treats 0, 16 or 32 occupied bits as full; the count does not check for
        // overlapping mappings.
        var occupiedBitCount = this.GetOccupiedBitCount(address) % 16;
        return occupiedBitCount != 0;
    }

    /// <summary>
    /// Gets the parameter mappings according the specified address.
    /// </summary>
    /// <param name="address">The specified address.</param>
    /// <returns>The parameter mapping list.</returns>
    private IList<ModbusParameterMappingBase> GetParameterMappings(int address)
    {
        return this.ContainedMappings.Where(
            mapping => mapping.Address == address).ToList();
    }

    /// <summary>
    /// Gets the occupied bit count of the register of the specified address.
    /// </summary>
    /// <param name="address">The specified address.</param>
    /// <returns>The occupied bit count.</returns>
    private int GetOccupiedBitCount(int address)
    {
        return this.ContainedMappings.Where(
            mapping => mapping.Address == address).Sum(
            mapping => mapping.BitLength);
    }

    /// <summary>
    /// Judges if a parameter mapping own the position.
    /// </summary>
    /// <param name="position">The specified positioin.</param>
    /// <returns>
    /// True means there is a parameter mapping own the position,
    /// otherwise return false.
    /// </returns>
    private bool IsMappingPosition(int position)
    {
        if (this.ContainedMappings.Count <= 0)
        {
            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
        }

        return this.ContainedMappings.Any(
            mapping => position >= mapping.BitPosition &&
                       position < mapping.BitPosition + mapping.BitLength);
    }

    /// <summary>
    /// Gets modbus request list that uses modbus function Write Signle Register.
    /// </summary>
    /// <returns>Modbus transaction request data list.</returns>
    private IEnumerable<ModbusTransactionRequestData> GetWriteSingleRegisterRequestData()
    {
        // Every holding-register mapping from Mappings at an address already in the request is
        // gathered, so writing the full register also writes their current values instead of
        // zeros.
        var missingMappings = new List<ModbusParameterMappingBase>();
        foreach (var mapping in this.ContainedMappings)
        {
            foreach (var holdingRegisterMapping in this.GetHoldingRegisterMappings())
            {
                if (holdingRegisterMapping.Address == mapping.Address &&
                    !this.ContainedMappings.Contains(holdingRegisterMapping) &&
                    !missingMappings.Contains(holdingRegisterMapping))
                {
                    missingMappings.Add(holdingRegisterMapping);
                }
            }
        }
        foreach (var notyetAddedMapping in missingMappings)
        {
            // Added after the scan, since changing ContainedMappings inside the outer foreach
            // would throw.
            this.ContainedMappings.Add(notyetAddedMapping);
        }

        // The base request data is built only after the missing mappings have been added.
        return base.GetRequestData();
    }

    /// <summary>
    /// Gets holding register parameter mapping list.
    /// </summary>
    /// <returns>The holding register paramter mapping list.</returns>
    private IEnumerable<ModbusParameterMappingBase> GetHoldingRegisterMappings()
    {
        List<ModbusParameterMappingBase> returnList =
            new List<ModbusParameterMappingBase>();
        foreach (var mapping in this.Mappings)
        {
            if (mapping is HoldingRegisterParameterMappingBase)
            {
                returnList.Add(mapping);
            }
        }
        return returnList;
    }

    /// <summary>
    /// Gets modbus request list that uses modbus function Write Multiple Registers.
    /// </summary>
    /// <returns>Modbus transaction request data list.</returns>
    private IEnumerable<ModbusTransactionRequestData> GetWriteMultipleRegistersRequestData()
    {
        List<ModbusTransactionRequestData> returnList =
            new List<ModbusTransactionRequestData>();
        //gets the existing start and end address.
        int firstAddress = this.ContainedMappings[0].Address;
        int lastAddress = this.ContainedMappings[this.ContainedMappings.Count - 1].Address;

        //caches the parameter mappings of the first address to start iterating.
        WriteHoldingRegistersRequestData contatinedMappingRequestData =
            new WriteHoldingRegistersRequestData();
        contatinedMappingRequestData.BusMappingConfig = this.BusMappingConfig;
        // Each sub-request shares configuration and the full mapping list, which the
        // single-register completion step needs.
        contatinedMappingRequestData.Mappings = this.Mappings;
        var cachedMappings = this.GetParameterMappings(firstAddress);

        contatinedMappingRequestData.AddRange(cachedMappings);
        for (int currentAddress = firstAddress + 1;
            currentAddress <= lastAddress;
            currentAddress++)
        {
            //finds out the parameter mappings of next register.
            cachedMappings = this.GetParameterMappings(currentAddress);
            if (cachedMappings.Count > 0)
            {
                //if the register isn't full occupied, the register should be placed
                //in a new request.
                if (contatinedMappingRequestData.NotFullyOccupiesRegisters() ||
                    this.IsRegisterNotFullyOccupied(currentAddress))
                {
                    // A closed batch covering one full register is turned into a single-register
                    // write, with its register completed from Mappings.
                    if (contatinedMappingRequestData.GetRequestType() ==
                        RequestType.WriteSingleRegisterRequest)
                    {
                        returnList.AddRange(contatinedMappingRequestData.
                            GetWriteSingleRegisterRequestData());
                    }
                    else
                    {
                        returnList.Add(contatinedMappingRequestData);
                    }
                    // Addresses with no mappings are skipped without closing the batch.
                    contatinedMappingRequestData = new WriteHoldingRegistersRequestData();
                    contatinedMappingRequestData.BusMappingConfig = this.BusMappingConfig;
                    contatinedMappingRequestData.Mappings = this.Mappings;
                }

                //merges the parameter mappings of each register to one request as
                //much as possible.
                contatinedMappingRequestData.AddRange(cachedMappings);
            }
        }
        // The last batch is never closed inside the loop, so it is emitted here by the same rule.
        if (contatinedMappingRequestData.GetRequestType() ==
            RequestType.WriteSingleRegisterRequest)
        {
            returnList.AddRange(contatinedMappingRequestData.
                GetWriteSingleRegisterRequestData());
        }
        else
        {
            returnList.Add(contatinedMappingRequestData);
        }

        return returnList;
    }

    /// <summary>
    /// Judges if the total occupied bit count of the contained mappings
    /// is not a multiple of 16.
    /// </summary>
    /// <returns>True for yes, otherwise returns false.</returns>
    private bool NotFullyOccupiesRegisters()
    {
        //calculates the total occupied bit count.
        int occupiedBits = this.ContainedMappings.Sum(
            mapping => mapping.BitLength);

        // For example, 24 mapped bits leave 8 bits of a register unwritten, so the result is true.
        return (occupiedBits % 16) != 0;
    }
}
}
