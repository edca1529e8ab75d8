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
    internal class WriteSingleRegisterResponseMapper : WriteRegisterResponseMapper<ModbusWriteSingleRegisterResponse>
    {
        public WriteSingleRegisterResponseMapper(IModbusTransactionResponseMapper nextMapper)
            : base(nextMapper)
        {
        }

        /// <summary>
        /// Writes the GetAddressRange method.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "request.OutputAddress+1", Justification = "It is intended.")]
        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "1+request.OutputAddress", Justification = "It is intended.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "1", Justification = "Not a must to localize this message.")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "It's intended.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "It's mapper and we do the validation before calling again")]
        protected override ModbusAddressRange GetAddressRange(TransactionRequest request)
        {
            // The exception text names a read coil request, but the type actually required is
            // ModbusWriteSingleRegisterRequest.
            ModbusWriteSingleRegisterRequest writeSingleRegisterRequest = request as ModbusWriteSingleRegisterRequest;
            if (writeSingleRegisterRequest == null)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture, "Invalid request type, the request type should be ModbusReadCoilRequest."), "request");
            }

            // A single register write covers one address, so start and end are equal.
            ushort startAddress = writeSingleRegisterRequest.OutputAddress;
            ushort endAddress = startAddress;

            return new ModbusAddressRange(startAddress, endAddress);
        }
    }
}
