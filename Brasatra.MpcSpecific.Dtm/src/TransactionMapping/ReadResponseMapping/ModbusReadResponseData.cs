using System;
using System.Globalization;

namespace Brasatra.MpcSpecific.Dtm.TransactionMapping.ReadResponseMapping
{
    /// <summary>
    /// Modbus read response data type.
    /// </summary>
    /// <typeparam name="TResponseDataType">Response data type.</typeparam>
    internal sealed class ModbusReadResponseData<TResponseDataType> where TResponseDataType : class
    {
        public ModbusReadResponseData(string transactionId, TResponseDataType responseData)
        {
            if (string.IsNullOrEmpty(transactionId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "transactionId can't be null or empty."), "transactionId");
            }

            if (responseData == null)
            {
                throw new ArgumentNullException("responseData");
            }

            TransactionId = transactionId;
            ResponseData = responseData;
        }

        /// <summary>
        /// Gets the transaction id.
        /// </summary>
        public string TransactionId { get; private set; }

        /// <summary>
        /// Gets the response data.
        /// </summary>
        public TResponseDataType ResponseData { get; private set; }
    }
}
