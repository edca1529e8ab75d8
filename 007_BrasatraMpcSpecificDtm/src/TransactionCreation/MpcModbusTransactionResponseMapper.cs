namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
    using Brasatra.MpcSpecific.Dtm.Mappings;


    internal partial class MpcModbusTransactionResponseMapper : IModbusTransactionResponseMapper
    {

        #region Fields

        /// <summary>
        /// Stored for the partial class's other members, which map responses back to the bus
        /// mapping job.
        /// </summary>
        private MpcModbusBusMappingJob _busMappingJob;
            
        #endregion
        #region Constructors

        public MpcModbusTransactionResponseMapper(MpcModbusBusMappingJob busMappingJob)
        {
            _busMappingJob = busMappingJob;
        }

        #endregion
    }
}
