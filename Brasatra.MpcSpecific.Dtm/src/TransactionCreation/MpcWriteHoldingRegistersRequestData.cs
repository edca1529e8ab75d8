/*
 * Turns a group of holding-register parameter mappings into Modbus write requests. GetRequestType
 * picks a single-register, mask or multiple-registers write from the address span and the bit
 * coverage, and GetRequestData dispatches on that choice. Multiple-register groups are cut into
 * sub-requests at registers that are only partly covered; each sub-request is a new instance
 * sharing the same Mappings. Single-register requests first widen ContainedMappings with the other
 * holding-register mappings at the same address, so those calls change the instance's state.
 * GetValue packs parameter values bit by bit into register words, and GetAndMaskData gives the AND
 * mask for a mask write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Communication.Modbus.Utils;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    /// <summary>
    /// Represents a Modbus PDU with function code 0x06 or 0x16 or 0x10
    /// </summary>
    internal sealed class MpcWriteHoldingRegistersRequestData : MpcRegisterRequestData
    {
        /// <summary>
        /// Gets the request type
        /// </summary>
        /// <returns></returns>
        public RequestType GetRequestType()
        {
            // An empty group is rejected because the address span and the first mapping are read
            // below.
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            var startAddress = GetStartAddress();
            var endAddress = GetEndAddress();

            // For one register, a single-register write is chosen only when the first mapping
            // starts at bit 0 and the bit lengths add up to 16, e.g. one 16-bit mapping, or two
            // 8-bit mappings with the first at bit 0. Anything else, such as a lone 8-bit field at
            // bit 4, becomes a mask write.
            if (startAddress == endAddress)
            {
                var mapping = ContainedMappings[0];
                var mappingBitLength = ContainedMappings.Sum(x => x.BitLength);

                if (mapping.BitPosition == 0 && mappingBitLength == 16)
                {
                    return RequestType.WriteSingleRegisterRequest;
                }

                return RequestType.MaskWriteRegisterRequest;
            }

            // Any span of two or more registers yields a multiple-registers request, which
            // GetRequestData may later split.
            return RequestType.WriteMultipleRegistersRequest;
        }

        /// <summary>
        /// Gets the value of this request. All values of contained parameter mapping will consist of the value.
        /// </summary>
        /// <param name="parameterAccess">To access parameter contained in parameter mapping.</param>
        /// <returns>The value of the request.</returns>
        public ushort[] GetValue(IParameterAccess parameterAccess)
        {
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            var startAddress = GetStartAddress();
            var endAddress = GetEndAddress();
            // The buffer holds two bytes per register over the whole span, so registers in between
            // that have no mapping stay zero.
            var totalRegisterQuantity = endAddress - startAddress + 1;
            var valueArray = new byte[2 * totalRegisterQuantity];

            foreach (var parameterMapping in ContainedMappings)
            {
                var holdingRegisterParameterMapping = parameterMapping as HoldingRegisterParameterMappingBase;
                if (holdingRegisterParameterMapping == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of mapping is not Holding Register parameter mapping."));
                }

                var value = holdingRegisterParameterMapping.GetValue(parameterAccess);
                // The target is a bit offset into the whole buffer: with start address 100, a
                // mapping at address 101, bit 4 lands at (101 - 100) * 16 + 4 = 20. The bits are
                // read from the same BitPosition within the mapping's own returned words.
                var targetPosition = (parameterMapping.Address - startAddress) * 16 + parameterMapping.BitPosition;
                var sourcePosition = parameterMapping.BitPosition;
                var sourceByteData = DataTypeConverter.ConvertUshortArrayToByteArray(value);

                BitOperations.InsertByteData(sourceByteData, valueArray, sourcePosition, targetPosition, parameterMapping.BitLength);
            }

            return DataTypeConverter.ConvertByteArrayToUshortArray(valueArray);
        }

        /// <summary>
        /// Gets the and mask data
        /// </summary>
        /// <returns></returns>
        public ushort GetAndMaskData()
        {
            // The AND mask only has meaning for a single partly written register, so any other
            // request type is refused.
            if (GetRequestType() != RequestType.MaskWriteRegisterRequest)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "It is wrong that request type is not mask request type."));
            }

            ushort data = 0;

            // Builds the mask bit by bit: bits covered by any contained mapping are 0 and the rest
            // are 1, so one mapping at bit 4 with length 4 yields 0xFF0F. Addresses are not
            // consulted, since a mask write covers a single register.
            for (int i = 0; i < 16; i++)
            {
                var bit = IsMappingPosition(i) ? 0 : 1;
                data |= (ushort)(bit << i);
            }

            return data;
        }

        /// <summary>
        /// Gets the data converted from this parameter mapping
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<MpcModbusTransactionRequestData> GetRequestData()
        {
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            // A mask write is handed straight to the base class; the other two kinds need the
            // extra preparation below.
            var requestType = GetRequestType();
            if (requestType == RequestType.MaskWriteRegisterRequest)
            {
                return base.GetRequestData();
            }

            if (requestType == RequestType.WriteSingleRegisterRequest)
            {
                return GetWriteSingleRegisterRequestData();
            }

            return GetWriteMultipleRegistersRequestData();
        }

        public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            return base.IsSequentialParameterMapping(mapping);
        }

        /// <summary>
        /// Checks quantity
        /// </summary>
        /// <param name="totalRegistersQuantity">The total registers quantity.</param>
        /// <returns></returns>
        protected override bool ExceedMaximumRegistersQuantity(int totalRegistersQuantity)
        {
            // Any block wider than the 123 registers of one multiple-registers write is treated as
            // exceeding the maximum.
            return totalRegistersQuantity > ModbusMappingConstants.WriteRegistersMaximumQuantity;
        }

        protected override bool IsOptimizationEnabled()
        {
            return false;
        }

        /// <summary>
        /// Determines whether register is not fully occupied.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        /// 	<c>true</c> if is register not fully occupied; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRegisterNotFullyOccupied(int address)
        {
            // An address with no mappings counts as not partial, so it never forces a split.
            // Otherwise any total that is not a multiple of 16, e.g. 12 bits, makes the register
            // partial.
            if (GetParameterMappings(address).Count <= 0)
            {
                return false;
            }

            return GetOccupiedBitCount(address) % 16 != 0;
        }

        /// <summary>
        /// Gets the parameter mappings.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns></returns>
        private IList<ModbusParameterMappingBase> GetParameterMappings(int address)
        {
            return ContainedMappings.Where(mapping => mapping.Address == address).ToList();
        }

        /// <summary>
        /// Gets the count of occupied bit of one register.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns></returns>
        private int GetOccupiedBitCount(int address)
        {
            return ContainedMappings.Where(mapping => mapping.Address == address).Sum(mapping => mapping.BitLength);
        }

        /// <summary>
        /// Determines whether the position is a mapping position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>
        /// 	<c>true</c> if is mapping position, otherwise, <c>false</c>.
        /// </returns>
        private bool IsMappingPosition(int position)
        {
            if (ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            return ContainedMappings.Any(mapping => position >= mapping.BitPosition && position < mapping.BitPosition + mapping.BitLength);
        }

        /// <summary>
        /// Attempt to get data of Write Single Register Request
        /// </summary>
        /// <returns></returns>
        private IEnumerable<MpcModbusTransactionRequestData> GetWriteSingleRegisterRequestData()
        {
            // Collects every holding-register mapping from the full Mappings set that shares an
            // address with a contained mapping and is not yet in the group. The list check stops
            // one mapping from being added twice when several contained mappings share its
            // address.
            var list = new List<ModbusParameterMappingBase>();

            foreach (var containedMapping in ContainedMappings)
            {
                foreach (var holdingRegisterMapping in GetHoldingRegisterMappings())
                {
                    if (holdingRegisterMapping.Address == containedMapping.Address &&
                        !ContainedMappings.Contains(holdingRegisterMapping) &&
                        !list.Contains(holdingRegisterMapping))
                    {
                        list.Add(holdingRegisterMapping);
                    }
                }
            }

            // The additions are made only after both loops so that ContainedMappings is not
            // changed while it is being enumerated.
            foreach (var mapping in list)
            {
                ContainedMappings.Add(mapping);
            }

            // The base class then builds the request from the widened group.
            return base.GetRequestData();
        }

        /// <summary>
        /// Gets all holding register mappings.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ModbusParameterMappingBase> GetHoldingRegisterMappings()
        {
            // Filters the full Mappings set, not just this group, so mappings outside the group
            // can be pulled in.
            var list = new List<ModbusParameterMappingBase>();

            foreach (var mapping in Mappings)
            {
                if (mapping is HoldingRegisterParameterMappingBase)
                {
                    list.Add(mapping);
                }
            }

            return list;
        }

        /// <summary>
        /// Attempt to get data of Write Multiple Register Request
        /// </summary>
        /// <returns></returns>
        private IEnumerable<MpcModbusTransactionRequestData> GetWriteMultipleRegistersRequestData()
        {
            var requests = new List<MpcModbusTransactionRequestData>();
            // Takes the first and last mappings as the address range, so ContainedMappings is
            // expected to be ordered by address.
            var startAddress = ContainedMappings[0].Address;
            var endAddress = ContainedMappings[ContainedMappings.Count - 1].Address;
            var holdingRegisterWriteMultipleRegistersRequestData = new MpcWriteHoldingRegistersRequestData {Mappings = Mappings};
            var mappings = GetParameterMappings(startAddress);
            holdingRegisterWriteMultipleRegistersRequestData.AddRange(mappings);

            // Example: 16 bits at 10, 8 bits at 11 and 16 bits at 12. At 11 the group {10} is
            // closed because 11 is partial, and it goes out as a single-register write. At 12 the
            // group {11} is closed because its 8 bits are partial, and it goes out as a mask
            // write. The final group {12} becomes another single-register write.
            for (var address = startAddress + 1; address <= endAddress; address++)
            {
                mappings = GetParameterMappings(address);
                if (mappings.Count <= 0)
                {
                    continue;
                }

                // A group is closed when its own bits stop on a register boundary short of 16, or
                // when the next register is partly covered. This keeps partial registers out of
                // multi-register blocks.
                if (holdingRegisterWriteMultipleRegistersRequestData.NotFullyOccupiesRegisters() ||
                    IsRegisterNotFullyOccupied(address))
                {
                    // A closed group that is one full register is expanded through the
                    // single-register path; any other group is queued as is.
                    if (holdingRegisterWriteMultipleRegistersRequestData.GetRequestType() ==
                        RequestType.WriteSingleRegisterRequest)
                    {
                        requests.AddRange(holdingRegisterWriteMultipleRegistersRequestData.GetWriteSingleRegisterRequestData());
                    }
                    else
                    {
                        requests.Add(holdingRegisterWriteMultipleRegistersRequestData);
                    }

                    // Each new group shares the same Mappings so that its own single-register
                    // completion can still search every holding-register mapping.
                    holdingRegisterWriteMultipleRegistersRequestData = new MpcWriteHoldingRegistersRequestData {Mappings = Mappings};
                }

                holdingRegisterWriteMultipleRegistersRequestData.AddRange(mappings);
            }

            // The last open group is emitted with the same rule as the groups closed inside the
            // loop.
            if (holdingRegisterWriteMultipleRegistersRequestData.GetRequestType() ==
                RequestType.WriteSingleRegisterRequest)
            {
                requests.AddRange(holdingRegisterWriteMultipleRegistersRequestData.GetWriteSingleRegisterRequestData());
            }
            else
            {
                requests.Add(holdingRegisterWriteMultipleRegistersRequestData);
            }

            return requests;
        }

        /// <summary>
        /// Nots the fully occupies registers.
        /// </summary>
        /// <returns></returns>
        private bool NotFullyOccupiesRegisters()
        {
            // Partial means the summed bit lengths of the group are not a whole number of
            // registers, e.g. 24 bits.
            return ContainedMappings.Sum(mapping => mapping.BitLength) % 16 != 0;
        }

        /// <summary>
        /// Request Type
        /// </summary>
        public enum RequestType
        {
            /// <summary>
            /// Used when only some bits of one register are written; the other bits are kept by the
            /// mask from GetAndMaskData.
            /// </summary>
            MaskWriteRegisterRequest,
            WriteSingleRegisterRequest,
            WriteMultipleRegistersRequest
        }
    }
}
