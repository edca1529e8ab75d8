/*
 * Converts between service-level request and response objects and the transaction objects the
 * communication provider exchanges. Each method keeps the input order and returns a new list, and
 * no state is kept between calls, so callers make a fresh instance each time. An empty input gives
 * an empty list.
 */
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.DtmUiMessages.Modbus;

namespace SydaRio.DtmManager.Communication.Modbus
{
    public class ModbusTransactionManager
    {

        public FdtList<TransactionRequest> CreateTransactionRequests(IEnumerable<ModbusServiceRequest> requests)
        {
            if (requests == null)
            {
                throw new ArgumentNullException("requests");
            }

            var transactions = new FdtList<TransactionRequest>();
            foreach (var request in requests)
            {
                // A null entry in requests throws NullReferenceException here.
                transactions.Add(request.ModbusRequest);
            }

            return transactions;
        }

        public List<ModbusServiceResponse> MapTransactionResponseToResponseMessage(IEnumerable<TransactionResponse> responses)
        {
            if (responses == null)
            {
                throw new ArgumentNullException("responses");
            }

            var responseMessages = new List<ModbusServiceResponse>();
            foreach (var tranResponse in responses)
            {
                // The cast throws InvalidCastException for any response that is not a
                // ModbusTransactionResponse, which aborts mapping of the whole batch.
                responseMessages.Add(new ModbusServiceResponse((ModbusTransactionResponse)tranResponse));
            }

            return responseMessages;
        }
    }
}
