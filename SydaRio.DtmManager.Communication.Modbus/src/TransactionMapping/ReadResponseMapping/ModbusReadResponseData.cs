using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using JetBrains.Annotations;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ReadResponseMapping
{
    /// <summary>
    /// This data class is used to carry the transaction and response data for the read mapping logic.
    /// </summary>
    internal sealed class ModbusReadResponseData<TResponseDataType>
        where TResponseDataType : class
    {
        /// <summary>
        /// The construct
        /// </summary>
        /// <param name="transactionId">transaction Id</param>
        /// <param name="responseData">The data of the response</param>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)", Justification = "This is under matter of discussion, but for future Framework this call should be changed. So it's intentional though it's declared as a violation by the code analysis.")]
        public ModbusReadResponseData([NotNull] string transactionId, [NotNull] TResponseDataType responseData)
        {
            // An empty id is rejected as well as null, because the id is matched against request
            // ids later and an empty one could never identify a transaction.
            if (String.IsNullOrEmpty(transactionId))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "transactionId can't be null or empty."), "transactionId");
            }
            if (responseData == null)
            {
                throw new ArgumentNullException("responseData");
            }

            // Both properties are set only here, so a constructed instance always holds a
            // non-empty id and non-null response data.
            TransactionId = transactionId;
            ResponseData = responseData;
        }

        /// <summary>
        /// The transaction Id
        /// </summary>
        public string TransactionId { get; private set; }

        /// <summary>
        /// The respond data
        /// </summary>
        public TResponseDataType ResponseData { get; private set; }
    }
}
