using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Fdt.Communication;
using Fdt.Communication.Modbus;

using JetBrains.Annotations;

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
    internal class MaskWriteRegisterResponseMapper : WriteRegisterResponseMapper<ModbusMaskWriteRegisterResponse>
    {
        public MaskWriteRegisterResponseMapper([CanBeNull] IModbusTransactionResponseMapper nextMapper)
            : base(nextMapper)
        {
        }

        /// <summary>
        /// Writes the GetAddressRange method.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "request.ReferenceAddress+1", Justification = "It is intended.")]
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "1+request.ReferenceAddress", Justification = "It is intended.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended.")]
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            // The request found by id must be of the matching request type. Any other type throws
            // instead of producing a wrong range.
            ModbusMaskWriteRegisterRequest maskWriteRegisterRequest = request as ModbusMaskWriteRegisterRequest;
            if (maskWriteRegisterRequest == null)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusMaskWriteRegisterRequest."), "request");
            }

            // A mask write touches exactly one register, so start and end are the same address.
            ushort startAddress = maskWriteRegisterRequest.ReferenceAddress;
            ushort endAddress = startAddress;

            return new ModbusAddressRange(startAddress, endAddress);
        }
    }
}
