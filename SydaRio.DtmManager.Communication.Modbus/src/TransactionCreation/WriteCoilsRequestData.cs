/*
 * Holds one group of coil mappings to be written and derives from it the Modbus write to use and
 * the bits to send. The request type follows from the group's start and end addresses. The bit
 * values come from each contained mapping through the parameter access. The size limit and the
 * optimization switch come from the bus mapping configuration.
 */
using System;
using System.Collections;
using System.Globalization;

using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal sealed class WriteCoilsRequestData : IOsRequestData
    {
        // Inner Types
        public enum RequestType
        {
            WriteSingleCoilRequest,
            WriteMultipleCoilsRequest
        }

        public RequestType GetRequestType()
        {
            ushort startAddress = this.GetStartAddress();
            ushort endAddress = this.GetEndAddress();
            // Differing addresses mean the group spans several coils: start 10 and end 12 gives a
            // multiple-coils write, while equal addresses give a single-coil write.
            if (startAddress != endAddress)
            {
                return RequestType.WriteMultipleCoilsRequest;
            }

            return RequestType.WriteSingleCoilRequest;
        }

        public BitArray GetValue(IParameterAccess parameterAccess)
        {
            if (this.ContainedMappings.Count <= 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Mapping is empty."));
            }

            // One bit per contained mapping, in list order, so bit i holds the value of
            // ContainedMappings[i].
            BitArray collection = new BitArray(this.ContainedMappings.Count);

            for (int i = 0; i < this.ContainedMappings.Count; i++)
            {
                ModbusParameterMappingBase mapping = this.ContainedMappings[i];

                CoilParameterMapping coilMapping = mapping as CoilParameterMapping;
                if (coilMapping == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of mapping is not Coil parameter mapping."));
                }

                collection[i] = coilMapping.GetValue(parameterAccess);
            }

            return collection;
        }

        protected override bool ExceedMaximumRegistersQuantity(int totalIOsQuantity)
        {
            // The comparison is strictly greater, so a group exactly at WriteIOsMaximumQuantity
            // still counts as within the limit.
            return totalIOsQuantity > this.BusMappingConfig.WriteIOsMaximumQuantity;
        }

        protected override bool IsOptimizationEnabled()
        {
            return this.BusMappingConfig.WriteCoilsOptimization;
        }
    }
}
