/*
 * Turns typed lists of Modbus parameter mappings into transaction requests. Each public method
 * first groups the mappings into request data of one kind through GetRequestData, which starts a
 * new group whenever a mapping does not follow on from the current one. It then passes each piece
 * of request data to a per-kind handler that builds the matching read or write request. Write
 * handlers also fetch the values to send through the given parameter access. Every request that
 * comes back is stamped with a fresh GUID string as its Id before the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Fdt.Communication;
using Fdt.Communication.Modbus;

using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;

namespace SydaRio.DtmManager.Communication.Modbus.TransactionCreation
{
    internal class ModbusTransactionCreator : IModbusTransactionCreator
    {
        // Variables
        private readonly ModbusBusMappingConfiguration _busMappingConfig;
        /// <summary>
        /// The full mapping set, handed to every request data object made in GetRequestData; it is
        /// separate from the per-call lists that get grouped.
        /// </summary>
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;

        // Initializer
        public ModbusTransactionCreator(IEnumerable<ModbusParameterMappingBase> mappings, ModbusBusMappingConfiguration busMappingConfig)
        {
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            if (busMappingConfig == null)
            {
                throw new ArgumentNullException("busMappingConfig");
            }

            _mappings = mappings;
            _busMappingConfig = busMappingConfig;
        }

        // Create Read Requests
        #region - Create Read Requests -

        public IEnumerable<TransactionRequest> CreateReadCoilRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings)
        {
            // Read requests need only addresses and counts, so no parameter access is passed.
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<ReadCoilsRequestData>(mappings);
            // Each read method follows the same two steps: group into request data of the kind
            // named by the type argument, then map each item through its handler.
            return this.CreateReadTransactionRequests(requestDataCollection, this.CreateReadCoilRequest);
        }

        public IEnumerable<TransactionRequest> CreateReadDiscreteInputsRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings)
        {
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<ReadDiscreteInputsRequestData>(mappings);
            return this.CreateReadTransactionRequests(requestDataCollection, this.CreateReadDiscreteInputRequest);
        }

        public IEnumerable<TransactionRequest> CreateReadHoldingRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings)
        {
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<ReadHoldingRegistersRequestData>(mappings);
            return this.CreateReadTransactionRequests(requestDataCollection, this.CreateReadHoldingRegistersRequest);
        }

        public IEnumerable<TransactionRequest> CreateReadInputRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings)
        {
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<ReadInputRegistersRequestData>(mappings);
            return this.CreateReadTransactionRequests(requestDataCollection, this.CreateReadInputRegistersRequest);
        }

        #endregion

        // Create Write Requests
        #region - Create Write Requests -

        public IEnumerable<TransactionRequest> CreateWriteCoilRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess)
        {
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<WriteCoilsRequestData>(mappings);
            return this.CreateWriteTransactionRequests(requestDataCollection, parameterAccess, this.CreateWriteCoilRequest);
        }

        /// <summary>
        /// The handler picks a mask, single or multiple register write for each group.
        /// </summary>
        public IEnumerable<TransactionRequest> CreateWriteHoldingRegisterRequest(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess)
        {
            IEnumerable<ModbusTransactionRequestData> requestDataCollection = this.GetRequestData<WriteHoldingRegistersRequestData>(mappings);
            return this.CreateWriteTransactionRequests(requestDataCollection, parameterAccess, this.CreateWriteHoldingRegisterRequest);
        }

        #endregion

        // Private: Get Request Data
        #region - Get Request Data -

        private IEnumerable<ModbusTransactionRequestData> GetRequestData<T>(ReadOnlyCollection<ModbusParameterMappingBase> mappings) where T : ModbusTransactionRequestData, new()
        {
            if (mappings == null)
            {
                throw new ArgumentNullException(String.Format(CultureInfo.InvariantCulture, "mappings."));
            }

            // An empty list yields no request data and therefore no requests at all, rather than
            // an empty request.
            if (mappings.Count <= 0)
            {
                return new List<ModbusTransactionRequestData>();
            }

            List<ModbusTransactionRequestData> requestDataCollection = new List<ModbusTransactionRequestData>();

            // The first mapping always seeds the first group, which is why the loop below starts
            // at index one.
            T requestData = new T()
            {
                BusMappingConfig = this._busMappingConfig,
                Mappings = this._mappings
            };

            requestData.Add(mappings[0]);

            for (int i = 1; i < mappings.Count; i++)
            {
                ModbusParameterMappingBase mapping = mappings[i];

                // Each mapping is tested only against the group being built, so input order
                // matters. For mappings A, B, C and D where D is not sequential to the group
                // holding A, B and C, that group is flushed and D seeds a new one.
                if (!requestData.IsSequentialParameterMapping(mapping))
                {
                    // GetRequestData on a group returns a collection, so one group can contribute
                    // any number of request data items.
                    requestDataCollection.AddRange(requestData.GetRequestData());
                    requestData = new T()
                    {
                        BusMappingConfig = this._busMappingConfig,
                        Mappings = this._mappings
                    };
                }

                requestData.Add(mapping);
            }

            // The last group is never flushed inside the loop, so it is added here.
            requestDataCollection.AddRange(requestData.GetRequestData());
            return requestDataCollection;
        }

        #endregion

        // Private: Create Read Requests
        #region - Create Read Requests -

        private TransactionRequest CreateReadCoilRequest(ModbusTransactionRequestData requestData)
        {
            // Coil and discrete input reads share ReadIOsRequestData. Any other data type is
            // rejected with an ArgumentException instead of being read through the wrong fields.
            ReadIOsRequestData ioRequestData = requestData as ReadIOsRequestData;
            if (ioRequestData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadIOsRequestData type."));
            }

            return new ModbusReadCoilsRequest(ioRequestData.GetStartAddress(), ioRequestData.GetQuantity());
        }

        private TransactionRequest CreateReadDiscreteInputRequest(ModbusTransactionRequestData requestData)
        {
            ReadIOsRequestData ioRequestData = requestData as ReadIOsRequestData;
            if (ioRequestData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadIOsRequestData type."));
            }

            return new ModbusReadDiscreteInputsRequest(ioRequestData.GetStartAddress(), ioRequestData.GetQuantity());
        }

        private TransactionRequest CreateReadHoldingRegistersRequest(ModbusTransactionRequestData requestData)
        {
            // Both register reads accept ReadRegistersRequestData and need only the start address
            // and quantity from it.
            ReadRegistersRequestData registerRequestData = requestData as ReadRegistersRequestData;
            if (registerRequestData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadRegisterRequestData type."));
            }

            return new ModbusReadHoldingRegistersRequest(registerRequestData.GetStartAddress(), registerRequestData.GetQuantity());
        }

        private TransactionRequest CreateReadInputRegistersRequest(ModbusTransactionRequestData requestData)
        {
            ReadRegistersRequestData registerRequestData = requestData as ReadRegistersRequestData;
            if (registerRequestData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadRegisterRequestData type."));
            }

            return new ModbusReadInputRegistersRequest(registerRequestData.GetStartAddress(), registerRequestData.GetQuantity());
        }

        #endregion

        // Private: Create Write Requests
        #region - Create Write Requests -

        private TransactionRequest CreateWriteCoilRequest(ModbusTransactionRequestData requestData, IParameterAccess parameterAccess)
        {
            WriteCoilsRequestData writeCoilData = requestData as WriteCoilsRequestData;

            if (writeCoilData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not WriteIORequestData type."));
            }

            TransactionRequest request = null;
            // Start address, values and request type all come from the same group; in the
            // single-coil case only bit zero of the value array is sent.
            ushort startAddress = writeCoilData.GetStartAddress();
            System.Collections.BitArray value = writeCoilData.GetValue(parameterAccess);
            WriteCoilsRequestData.RequestType requestType = writeCoilData.GetRequestType();

            // The switch has no default branch, so an unlisted request type leaves request null,
            // and CreateWriteTransactionRequests then drops it without error.
            switch (requestType)
            {
                case WriteCoilsRequestData.RequestType.WriteSingleCoilRequest:
                    {
                        request = new ModbusWriteSingleCoilRequest(startAddress, value[0]);
                        break;
                    }
                case WriteCoilsRequestData.RequestType.WriteMultipleCoilsRequest:
                    {
                        request = new ModbusWriteMultipleCoilsRequest(startAddress, value);
                        break;
                    }
            }

            return request;
        }

        private TransactionRequest CreateWriteHoldingRegisterRequest(ModbusTransactionRequestData requestData, IParameterAccess parameterAccess)
        {
            WriteHoldingRegistersRequestData holdingRegisterData = requestData as WriteHoldingRegistersRequestData;

            if (holdingRegisterData == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The type of request data is not WriteRegisterRequestData type."));
            }

            TransactionRequest request = null;
            WriteHoldingRegistersRequestData.RequestType requestType = holdingRegisterData.GetRequestType();
            ushort[] value = holdingRegisterData.GetValue(parameterAccess);
            ushort startAddress = holdingRegisterData.GetStartAddress();

            switch (requestType)
            {
                // The mask write sends the group's AND mask and uses the first value word as the
                // OR mask. This follows the Modbus mask write function, which combines the
                // register's current contents with the two masks.
                case WriteHoldingRegistersRequestData.RequestType.MaskWriteRegisterRequest:
                    {
                        ushort andMask = holdingRegisterData.GetAndMaskData();
                        ushort orMask = value[0];

                        request = new ModbusMaskWriteRegisterRequest(startAddress, andMask, orMask);
                        break;
                    }
                case WriteHoldingRegistersRequestData.RequestType.WriteSingleRegisterRequest:
                    {
                        // Single and mask writes use only value[0]; any further words in the array
                        // are not sent.
                        request = new ModbusWriteSingleRegisterRequest(startAddress, value[0]);
                        break;
                    }
                case WriteHoldingRegistersRequestData.RequestType.WriteMultipleRegistersRequest:
                    {
                        request = new ModbusWriteMultipleRegistersRequest(startAddress, value);
                        break;
                    }
            }

            return request;
        }

        #endregion

        // Private: Create Transaction Requests
        #region - Create Transaction Requests -

        private delegate TransactionRequest CreateReadTransactionRequestHandler(ModbusTransactionRequestData requestData);

        private delegate TransactionRequest CreateWriteTransactionRequestHandler(ModbusTransactionRequestData requestData, IParameterAccess parameterAccess);

        /// <summary>
        /// Builds the list eagerly, so every handler runs and every Id is assigned once, at call
        /// time; enumerating the result again does not create new GUIDs. A null handler yields an
        /// empty list, and null results from a handler are skipped.
        /// </summary>
        private IEnumerable<TransactionRequest> CreateReadTransactionRequests(IEnumerable<ModbusTransactionRequestData> requestDataCollection, CreateReadTransactionRequestHandler handler)
        {
            List<TransactionRequest> requests = new List<TransactionRequest>();

            foreach (ModbusTransactionRequestData requestData in requestDataCollection)
            {
                if (handler != null)
                {
                    TransactionRequest request = handler.Invoke(requestData);
                    if (request != null)
                    {
                        // Each request gets its own random GUID string, so two requests built from
                        // identical groups still carry different Ids.
                        request.Id = System.Guid.NewGuid().ToString();
                        requests.Add(request);
                    }
                }
            }

            return requests;
        }

        /// <summary>
        /// Same loop as the read version, with the parameter access passed to each handler so that
        /// values are fetched per group.
        /// </summary>
        private IEnumerable<TransactionRequest> CreateWriteTransactionRequests(IEnumerable<ModbusTransactionRequestData> requestDataCollection, IParameterAccess parameterAccess, CreateWriteTransactionRequestHandler handler)
        {
            List<TransactionRequest> requests = new List<TransactionRequest>();

            foreach (ModbusTransactionRequestData requestData in requestDataCollection)
            {
                if (handler != null)
                {
                    TransactionRequest request = handler.Invoke(requestData, parameterAccess);
                    if (request != null)
                    {
                        request.Id = System.Guid.NewGuid().ToString();
                        requests.Add(request);
                    }
                }
            }

            return requests;
        }

        #endregion
    }
}
