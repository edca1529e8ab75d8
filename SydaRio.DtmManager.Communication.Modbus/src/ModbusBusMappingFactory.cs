using System.Diagnostics.CodeAnalysis;

using Fdt.Communication;

using JetBrains.Annotations;

using SydaRio.DtmManager.Communication.Modbus.TransactionCreation;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ExceptionResponseMapping;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping.WriteResponseMapping;

namespace SydaRio.DtmManager.Communication.Modbus
{
    /// <summary>
    /// Creates the transaction creator and the chain of transaction response mappers for Modbus serial line protocol.
    /// This component is designed to be as flexible as possible,
    /// meaning that the client should be  be able to add new modbus commands easily without any changes on this component.
    /// By that a lot of transaction and response handling methods need to be invidividually defined.
    /// </summary>
    internal static class ModbusBusMappingFactory
    {
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Accept due to data value require.")]
        [NotNull]
        public static IModbusTransactionCreator CreateModbusTransactionCreator([NotNull] ModbusBusMappingJob busMappingJob)
        {
            // busMappingJob is not null-checked here, so a null argument throws
            // NullReferenceException.
            return new ModbusTransactionCreator(busMappingJob.Mappings, busMappingJob.BusMappingConfig);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Not all members should be static.")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Accept due to data value require.")]
        [NotNull]
        public static IModbusTransactionResponseMapper CreateModbusTransactionMapper([NotNull] ModbusBusMappingJob busMappingJob)
        {
            // Create the tail of the chain firstly.

            // Exception response mappers.
            var exceptionResponseMapper = new ModbusExceptionResponseMapper(busMappingJob, null);

            // The write multiple coils response mapper.
            var writeMultipleCoilsResponseMapper = new WriteMultipleCoilsResponseMapper(exceptionResponseMapper);

            // The write single coil response mapper.
            var writeSingleCoilResponseMapper = new WriteSingleCoilResponseMapper(writeMultipleCoilsResponseMapper);

            // The mask write register response mapper.
            var maskWriteRegisterResponseMapper = new MaskWriteRegisterResponseMapper(writeSingleCoilResponseMapper);

            // The write multiple registers response mapper.
            var writeMultipleRegistersResponseMapper = new WriteMultipleRegistersResponseMapper(maskWriteRegisterResponseMapper);

            // The write single register response mapper.
            var writeSingleRegisterResponseMapper = new WriteSingleRegisterResponseMapper(writeMultipleRegistersResponseMapper);

            // The read coil response mapper.
            var readCoilResponseMapper = new ReadCoilResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, writeSingleRegisterResponseMapper);

            // The read discrete inputs response mapper.
            var readDiscreteInputsResponseMapper =
                new ReadDiscreteInputsResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, readCoilResponseMapper);

            // The read holding register response mapper.
            var readHoldingRegisterResponseMapper =
                new ReadHoldingRegisterResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, readDiscreteInputsResponseMapper);
            
            // Create the head of the chain.
            return new ReadInputRegisterResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, readHoldingRegisterResponseMapper);
        }
    }
}
