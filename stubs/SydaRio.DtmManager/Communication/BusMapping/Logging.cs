// Stand-in for the DTM framework's bus-mapping logging (SydaRio.DtmManager.Communication.BusMapping.Logging): logger base, configuration and the serialised log messages, written from their callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using Fdt.Communication;

namespace SydaRio.DtmManager.Communication.BusMapping.Logging
{
    /// <summary>
    /// The levels of the bus-mapping log.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>Nothing is logged.</summary>
        Off,

        /// <summary>Errors only.</summary>
        Error,

        /// <summary>Errors and warnings.</summary>
        Warning,

        /// <summary>Also information.</summary>
        Info,

        /// <summary>Also the transaction traffic.</summary>
        Debug
    }

    /// <summary>
    /// The configuration of a bus-mapping logger.
    /// </summary>
    public class LogConfiguration
    {
        /// <summary>Gets or sets the level; the default logs errors only.</summary>
        public LogLevel LoggingLevel { get; set; } = LogLevel.Error;
    }

    /// <summary>
    /// The logger of bus-mapping jobs.
    /// </summary>
    public interface IBusMappingLogger
    {
        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="exception">The error.</param>
        void LogError(Exception exception);

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message">The error text.</param>
        void LogError(string message);

        /// <summary>
        /// Logs the requests of a pass before they are sent.
        /// </summary>
        /// <param name="transactionRequests">The requests.</param>
        void LogTransactionRequests(ReadOnlyCollection<TransactionRequest> transactionRequests);

        /// <summary>
        /// Logs the responses of a pass with their requests.
        /// </summary>
        /// <param name="transactionResponses">The responses.</param>
        /// <param name="correspondingTransactionRequests">The requests.</param>
        void LogTransactionResponses(ReadOnlyCollection<TransactionResponse> transactionResponses,
            ReadOnlyCollection<TransactionRequest> correspondingTransactionRequests);
    }

    /// <summary>
    /// Base of the bus-mapping loggers: errors go to the trace; traffic log messages are written
    /// to a log file under the DTM root path.
    /// </summary>
    public abstract class BusMappingLogger : IBusMappingLogger
    {
        private readonly object _fileLock = new object();

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="dtmRootPath">The folder for log files; null or empty for no file.</param>
        /// <param name="dtmSystemTag">The system tag of the DTM.</param>
        protected BusMappingLogger(string dtmRootPath, Guid dtmSystemTag)
        {
            DtmRootPath = dtmRootPath;
            DtmSystemTag = dtmSystemTag;
            LogConfiguration = new LogConfiguration();
        }

        /// <summary>Gets the configuration.</summary>
        public LogConfiguration LogConfiguration { get; }

        /// <summary>Gets the folder for log files.</summary>
        protected string DtmRootPath { get; }

        /// <summary>Gets the system tag of the DTM.</summary>
        protected Guid DtmSystemTag { get; }

        /// <inheritdoc />
        public virtual void LogError(Exception exception)
        {
            Trace.TraceError("Bus mapping {0}: {1}", DtmSystemTag, exception);
        }

        /// <inheritdoc />
        public virtual void LogError(string message)
        {
            Trace.TraceError("Bus mapping {0}: {1}", DtmSystemTag, message);
        }

        /// <inheritdoc />
        public virtual void LogTransactionRequests(ReadOnlyCollection<TransactionRequest> transactionRequests)
        {
        }

        /// <inheritdoc />
        public virtual void LogTransactionResponses(ReadOnlyCollection<TransactionResponse> transactionResponses,
            ReadOnlyCollection<TransactionRequest> correspondingTransactionRequests)
        {
        }

        /// <summary>
        /// Pairs each response with its request (by Id, else by position).
        /// </summary>
        /// <param name="responses">The responses.</param>
        /// <param name="requests">The requests.</param>
        /// <returns>One entry per response.</returns>
        protected ReadOnlyCollection<TransactionData> CreateTransactionDataCollection(
            ReadOnlyCollection<TransactionResponse> responses, ReadOnlyCollection<TransactionRequest> requests)
        {
            var result = new List<TransactionData>();
            if (responses == null)
            {
                return result.AsReadOnly();
            }

            for (int index = 0; index < responses.Count; index++)
            {
                TransactionResponse response = responses[index];
                TransactionRequest request = null;
                if (requests != null)
                {
                    request = requests.FirstOrDefault(it => response != null && it != null && it.Id != null && it.Id == response.Id);
                    if (request == null && index < requests.Count)
                    {
                        request = requests[index];
                    }
                }

                result.Add(new TransactionData { RequestData = request, ResponseData = response });
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Writes a log message (a <see cref="TransactionRequestsLogMessage"/> or
        /// <see cref="TransactionResponsesLogMessage"/>) to the log file of this DTM.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void EqueueLogMessage(object message)
        {
            if (string.IsNullOrEmpty(DtmRootPath))
            {
                return;
            }

            try
            {
                lock (_fileLock)
                {
                    Directory.CreateDirectory(DtmRootPath);
                    string path = Path.Combine(DtmRootPath, "BusMapping_" + DtmSystemTag.ToString("N") + ".log");
                    using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read))
                    {
                        var requestsMessage = message as TransactionRequestsLogMessage;
                        var responsesMessage = message as TransactionResponsesLogMessage;
                        if (requestsMessage != null)
                        {
                            requestsMessage.Log(stream);
                        }
                        else if (responsesMessage != null)
                        {
                            responsesMessage.Log(stream);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
        }
    }

    /// <summary>
    /// The logger a bus-mapping model uses when it creates none of its own.
    /// </summary>
    internal sealed class DefaultBusMappingLogger : BusMappingLogger
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="dtmRootPath">The folder for log files.</param>
        /// <param name="dtmSystemTag">The system tag of the DTM.</param>
        public DefaultBusMappingLogger(string dtmRootPath, Guid dtmSystemTag)
            : base(dtmRootPath, dtmSystemTag)
        {
        }
    }

    /// <summary>
    /// One request with its response.
    /// </summary>
    [DataContract]
    public class TransactionData
    {
        /// <summary>Gets or sets the request.</summary>
        [DataMember(Order = 0)]
        public TransactionRequest RequestData { get; set; }

        /// <summary>Gets or sets the response.</summary>
        [DataMember(Order = 1)]
        public TransactionResponse ResponseData { get; set; }
    }

    /// <summary>
    /// Log message of the requests of a pass.
    /// </summary>
    [DataContract]
    public abstract class TransactionRequestsLogMessage
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="dtmSystemTag">The system tag of the DTM.</param>
        /// <param name="timestamp">The time of logging.</param>
        /// <param name="transactionRequests">The requests.</param>
        protected TransactionRequestsLogMessage(Guid dtmSystemTag, DateTime timestamp,
            ReadOnlyCollection<TransactionRequest> transactionRequests)
        {
            DtmSystemTag = dtmSystemTag;
            Timestamp = timestamp;
            TransactionRequests = transactionRequests;
        }

        /// <summary>Gets or sets the system tag of the DTM.</summary>
        [DataMember(Order = 0)]
        public Guid DtmSystemTag { get; set; }

        /// <summary>Gets or sets the time of logging.</summary>
        [DataMember(Order = 1)]
        public DateTime Timestamp { get; set; }

        /// <summary>Gets or sets the requests.</summary>
        [DataMember(Order = 2)]
        public ReadOnlyCollection<TransactionRequest> TransactionRequests { get; set; }

        /// <summary>
        /// Writes the message to a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public virtual void Log(Stream stream)
        {
        }
    }

    /// <summary>
    /// Log message of the responses of a pass with their requests.
    /// </summary>
    [DataContract]
    public abstract class TransactionResponsesLogMessage
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="dtmSystemTag">The system tag of the DTM.</param>
        /// <param name="timestamp">The time of logging.</param>
        /// <param name="transactionDataCollection">The requests with their responses.</param>
        protected TransactionResponsesLogMessage(Guid dtmSystemTag, DateTime timestamp,
            ReadOnlyCollection<TransactionData> transactionDataCollection)
        {
            DtmSystemTag = dtmSystemTag;
            Timestamp = timestamp;
            TransactionDataCollection = transactionDataCollection;
        }

        /// <summary>Gets or sets the system tag of the DTM.</summary>
        [DataMember(Order = 0)]
        public Guid DtmSystemTag { get; set; }

        /// <summary>Gets or sets the time of logging.</summary>
        [DataMember(Order = 1)]
        public DateTime Timestamp { get; set; }

        /// <summary>Gets or sets the requests with their responses.</summary>
        [DataMember(Order = 2)]
        public ReadOnlyCollection<TransactionData> TransactionDataCollection { get; set; }

        /// <summary>
        /// Writes the message to a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public virtual void Log(Stream stream)
        {
        }
    }
}
