using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
using Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping;
using Brasatra.MpcSpecific.Dtm.TransactionMapping.WriteResponseMapping;
using Brasatra.MpcSpecific.Dtm.TransactionMapping.ExceptionResponseMapping;
using Fdt.Dtm.Network;
using Brasatra.MpcSpecific.Dtm.TransactionCreation;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
	/// <summary>
	/// Builds the transaction creator and the response handling chain for an MPC mapping job.
	/// </summary>
	public static class MpcModbusBusMappingFactory
	{
		internal static IMpcTransactionCreator CreateModbusTransactionCreator(MpcModbusBusMappingJob mpcModbusBusMappingJob, INetworkData networkData)
		{
			return new MpcModbusTransactionCreator(mpcModbusBusMappingJob.Mappings, networkData);
		}
		
		/// <summary>
		/// Each mapper passes a response it does not handle on to the mapper given to its
		/// constructor. The chain runs: holding register read, coefficient read, coefficient write,
		/// single register write, multiple register write, exception response. The exception mapper
		/// is the last link and has no successor.
		/// </summary>
		internal static IModbusTransactionResponseMapper CreateModbusTransactionMapper(MpcModbusBusMappingJob busMappingJob)
		{
			//WRITE CHAIN

			// this checks if response is an error response and puts respective message to validation panel.		
			var modbusExceptionResponseMapper = new ModbusExceptionResponseMapper(busMappingJob, null);

			// this maps write response for multiple registers.
			var writeMultipleRegistersResponseMapper = new WriteMultipleRegistersResponseMapper(modbusExceptionResponseMapper);

			// -||-  for single register
			var writeSingleRegisterResponseMapper = new WriteSingleRegisterResponseMapper(writeMultipleRegistersResponseMapper);

			// this maps write response for coefficients.
			var writeCoefficientResponseMapper = new WriteCoefficientResponseMapper(writeSingleRegisterResponseMapper);

			//READ CHAIN

			// this maps read response for coefficients.
			var readCoefficientResponseMapper = new MpcReadCoefficientResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, writeCoefficientResponseMapper);

			// START OF CHAIN 

			// this maps read response for holding registers.
			var readHoldingRegisterResponseMapper = new MpcReadHoldingRegisterResponseMapper(busMappingJob, busMappingJob.BusMappingLogger, readCoefficientResponseMapper);
			
			// Only the head is returned; every other mapper is reached only through it, so a new
			// mapper must be linked into the chain to take effect.
			return readHoldingRegisterResponseMapper;
		}

	}
}
