namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;

    /// <summary>
    /// The base class for the request data of the Modbus reading data transaction.
    /// </summary>    
    internal abstract class MpcReadRegistersRequestData : MpcRegisterRequestData
    {
        #region Protected Methods

        protected override bool ExceedMaximumRegistersQuantity(int totalRegistersQuantity)
        {
            return totalRegistersQuantity > 255;
        }
        
        #endregion
    }
}
