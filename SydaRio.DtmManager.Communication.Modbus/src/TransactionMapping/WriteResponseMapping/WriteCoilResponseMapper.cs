using System.Diagnostics.CodeAnalysis;

using Fdt.Communication.Modbus;

using JetBrains.Annotations;

using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.WriteResponseMapping
{
    /// <summary>
    /// This is the internal component design for structural mechanism within MappingModule component, components design for MappingModule will be replaceable, to full fill other mapping logic. &lt;br&gt;
    /// This module is technical oriented. Modbus components and rtu-speicific definitions are separated and not directly related. You will find framework mechanisms referring to modbus message. &lt;br&gt;
    /// <br/>
    /// This module contains the classes about mapping transactions/parameters response.
    /// Every type of write response has a corresponded sub class.
    /// And every sub class is a composition node in design pattern of Chain-Of-Responsibility,
    /// which will iterate all the nodes in the chain to find the correct mapper to deal with the response.
    /// </summary>
    internal abstract class WriteCoilResponseMapper<TResponseType> : ModbusWriteResponseMapperBase<TResponseType>
        where TResponseType : ModbusTransactionResponse
    {
        protected WriteCoilResponseMapper([CanBeNull] IModbusTransactionResponseMapper nextMapper)
            : base(nextMapper)
        {
        }

        #region Overrides of ModbusWriteResponseMapperBase<TResponseType>

        /// <summary>
        /// Sealed so every coil write mapper flags only coil mappings and never registers that
        /// share a numeric address.
        /// </summary>
        protected sealed override bool IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping)
        {
            return parameterMapping is CoilParameterMapping;
        }

        #endregion
    }
}
