/*
 * Adapts the shared response-mapping interface for this device by keeping only the bus-mapping job
 * from construction and forwarding each response to a mapper built from that job.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System.Collections.Generic;
    using Fdt.Communication;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using Brasatra.MpcSpecific.Dtm.Mappings;


    internal partial class MpcModbusTransactionResponseMapper : IModbusTransactionResponseMapper
    {

        #region Fields

        private MpcModbusBusMappingJob _busMappingJob;
            
        #endregion
        #region Constructors

        public MpcModbusTransactionResponseMapper(MpcModbusBusMappingJob busMappingJob)
        {
            _busMappingJob = busMappingJob;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Passes the response to the response chain of the job.
        /// </summary>
        public void MapToParameters(TransactionResponse response, IEnumerable<TransactionRequest> requests,
            IEnumerable<ModbusParameterMappingBase> parameterMappings, IParameterAccess parameterAccess)
        {
            // A new mapper is obtained from MpcModbusBusMappingFactory on every call, so this
            // class carries no mapping state from one response to the next.
            MpcModbusBusMappingFactory.CreateModbusTransactionMapper(_busMappingJob).MapToParameters(response, requests, parameterMappings, parameterAccess);
        }

        #endregion
    }
}
