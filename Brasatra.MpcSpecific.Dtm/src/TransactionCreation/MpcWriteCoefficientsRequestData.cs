/*
 * Write-coefficients request data that packs float coefficient values into a zeroed byte image of
 * its register span and hands the write command the byte order it receives. GetValue places each
 * mapping's bits at its register and bit offset, then returns the first two registers with the two
 * bytes of each swapped. With optimization off the creator gives every group one mapping, and
 * GetRequestData rebuilds that group by address.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System.Collections.Generic;
    using System;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using SydaRio.DtmManager.Communication.Modbus.Utils;
    using Brasatra.MpcSpecific.Dtm.Mappings;
    using System.Globalization;
    using System.Linq;

    internal sealed class MpcWriteCoefficientsRequestData : MpcRegisterRequestData
    {
        #region Public Methods

        /// <summary>
        /// Throws when the group is empty or when any contained mapping is not a
        /// CoefficientsParameterMapping&lt;float&gt;, and reads the values from parameterAccess at
        /// call time.
        /// </summary>
        public byte[] GetValue(IParameterAccess parameterAccess)
        {
            if (this.ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }        
            
            ushort actualStartAddress = this.GetStartAddress();
            int registersQuantity = this.GetEndAddress() - actualStartAddress + 1;
            // Example: one mapping at address 100 with BitPosition 0 and BitLength 32 ends at 101,
            // giving two registers and a four-byte buffer of zeros.
            byte[] result = new byte[2 * registersQuantity];

            foreach (var mapping in ContainedMappings)
            { 
                var coefficientMapping = mapping as CoefficientsParameterMapping<float>;                
                if (coefficientMapping == null) 
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of mapping is not Holding Register parameter mapping."));
                }
                
                ushort[] mappingValue = coefficientMapping.GetValue(parameterAccess);                
                // Bit offset inside the buffer: a mapping at address 101 with BitPosition 4 in a
                // group starting at 100 lands at 16 + 4 = 20.
                int dataPosition = (mapping.Address - actualStartAddress) * 16;
                dataPosition += mapping.BitPosition; //in bits 

                // The source offset equals the in-register bit position, so the copied bits keep
                // their place relative to their register.
                int sourcePosition = mapping.BitPosition;
              
                // Copies exactly BitLength bits, and bits no mapping covers stay zero.
                BitOperations.InsertByteData(DataTypeConverter.ConvertUshortArrayToByteArray(mappingValue), result, sourcePosition, dataPosition, mapping.BitLength);
            }

            // Swaps the two bytes of registers 0 and 1; the buffer must hold at least four bytes,
            // that is span two registers, or this line throws IndexOutOfRangeException.
            return new byte[] { result[1], result[0], result[3], result[2] };
        }
        
        /// <summary>
        /// Throws on an empty group instead of returning itself as the base method does.
        /// </summary>
        public override IEnumerable<MpcModbusTransactionRequestData> GetRequestData()
        {
            if (this.ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }
            
            return this.GetWriteCoefficientRequestData();
        }
        public override bool IsSequentialParameterMapping(ModbusParameterMappingBase mapping)
        {
            return base.IsSequentialParameterMapping(mapping);
        }
        #endregion

        #region Private Methods

        protected override bool ExceedMaximumRegistersQuantity(int totalRegistersQuantity)
        {
            return totalRegistersQuantity > 255;
        }
       
        /// <summary>
        /// Always false, so IsSequentialParameterMapping always returns false and the creator puts
        /// every coefficient mapping into its own group.
        /// </summary>
        protected override bool IsOptimizationEnabled()
        {
            return false;
        }
                
        private bool IsRegisterNotFullyOccupied(int address)
        {
            if (this.GetParameterMappings(address).Count <= 0)
            {
                return false;
            }            

            return (this.GetOccupiedBitCount(address) % 16) != 0;
        }

        /// <summary>
        /// Matches the exact start address and keeps the contained order, so a mapping that reaches
        /// into later registers is found only under its own address.
        /// </summary>
        private IList<ModbusParameterMappingBase> GetParameterMappings(int address)
        {
            return this.ContainedMappings.Where(mapping => mapping.Address == address).ToList();
        }

        private int GetOccupiedBitCount(int address)
        {
            return this.ContainedMappings.Where(mapping => mapping.Address == address).Sum(mapping => mapping.BitLength);
        }

        private bool IsMappingPosition(int position)
        {
            if (this.ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            return this.ContainedMappings.Any(mapping => position >= mapping.BitPosition && position < mapping.BitPosition + mapping.BitLength);
        }

        private IEnumerable<MpcModbusTransactionRequestData> GetWriteSingleRegisterRequestData()
        {
            var holdingRegisterParameterMappings = new List<ModbusParameterMappingBase>();

            foreach (var mapping in this.ContainedMappings)
            {
                foreach (var holdingMapping in this.GetHoldingRegisterMappings())
                {
                    if ((holdingMapping.Address == mapping.Address) && !this.ContainedMappings.Contains(holdingMapping))
                    {
                        if (!holdingRegisterParameterMappings.Contains(holdingMapping))
                        {
                            holdingRegisterParameterMappings.Add(holdingMapping);
                        }
                    }
                }
            }

            foreach (var mapping in holdingRegisterParameterMappings)
            {
                this.ContainedMappings.Add(mapping);
            }
            
            return base.GetRequestData();
        }

        private IEnumerable<ModbusParameterMappingBase> GetHoldingRegisterMappings()
        {
            var holdingRegisterParameterMappings = new List<ModbusParameterMappingBase>();
            foreach (var mapping in this.Mappings)
            {
                if (mapping is HoldingRegisterParameterMappingBase)
                {
                    holdingRegisterParameterMappings.Add(mapping);
                }
            }

            return holdingRegisterParameterMappings;
        }

        /// <summary>
        /// For the one-mapping groups the creator builds, the start and end address are equal, the
        /// loop does not run, and the result is one new instance holding the mappings at that
        /// address.
        /// </summary>
        private IEnumerable<MpcModbusTransactionRequestData> GetWriteCoefficientRequestData()
        {
            List<MpcModbusTransactionRequestData> requestDataQueue = new List<MpcModbusTransactionRequestData>();
            // Start and end come from the first and last contained mappings in their added order,
            // not from a minimum and maximum.
            int startAddress = this.ContainedMappings[0].Address;
            int endAddress = this.ContainedMappings[this.ContainedMappings.Count-1].Address;

            // The full mapping set is copied onward, so the rebuilt instance still sees every
            // mapping through Mappings.
            MpcWriteCoefficientsRequestData requestData = new MpcWriteCoefficientsRequestData() { Mappings = Mappings };
            var mappingList = this.GetParameterMappings(startAddress);
            requestData.AddRange(mappingList);

            for (int address = startAddress + 1; address <= endAddress; address++)
            {
                mappingList = this.GetParameterMappings(address);

                if (mappingList.Count > 0)
                {
                    requestData = new MpcWriteCoefficientsRequestData() { Mappings = Mappings };
                    requestData.AddRange(mappingList);
                   
                }
            }

            requestDataQueue.Add(requestData);
            return requestDataQueue;
        }


        private bool NotFullyOccupiesRegisters() 
        {
            return (this.ContainedMappings.Sum(mapping => mapping.BitLength) % 16) != 0; 
        }

        #endregion

    }
}
