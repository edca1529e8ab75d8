/*
 * Turns Modbus transaction requests and responses into log messages and queues them through the
 * inherited logger, but only when the configured logging level is Debug; at any other level both
 * methods return before building a message. The timestamp on each message is local time taken when
 * the method runs.
 */
using System;
using System.Collections.ObjectModel;

using Fdt.Communication;
using Fdt.Dtm.ExtensionMethods.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Logging;

namespace SydaRio.DtmManager.Communication.Modbus.Logging
{
    public class ModbusMappingLogger : BusMappingLogger
    {
        public ModbusMappingLogger(string dtmRootPath, Guid dtmSystemTag)
            : base(dtmRootPath, dtmSystemTag)
        {                        
        }

        public override void LogTransactionResponses(ReadOnlyCollection<TransactionResponse> transactionResponses, ReadOnlyCollection<TransactionRequest> correspondingTransactionRequests)
        {
            if (this.LogConfiguration.LoggingLevel != LogLevel.Debug)
            {
                return;
            }

            // Responses are combined with their corresponding requests through the inherited
            // helper before being wrapped in a Modbus response log message.
            ReadOnlyCollection<TransactionData> dataOfTransaction =
                this.CreateTransactionDataCollection(transactionResponses, correspondingTransactionRequests);
            
            var response = new ModbusTransactionResponsesLogMessage(this.DtmSystemTag, DateTime.Now, dataOfTransaction);
            this.EqueueLogMessage(response);
        }

        public override void LogTransactionRequests(ReadOnlyCollection<TransactionRequest> transactionRequests)
        {
            if (this.LogConfiguration.LoggingLevel != LogLevel.Debug)
            {
                return;
            }

            // Requests go into the message as given, without the transaction-data step that
            // responses need.
            var requests = new ModbusTransactionRequestLogMessage(this.DtmSystemTag, DateTime.Now, transactionRequests);
            this.EqueueLogMessage(requests);
        }
    }
}
