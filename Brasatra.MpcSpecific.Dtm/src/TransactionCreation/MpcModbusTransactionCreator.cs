/*
 * Turns caller-supplied lists of Modbus parameter mappings into lists of transaction requests that
 * read or write holding registers and device coefficients. Each public method first groups the
 * caller's mappings into request-data objects of one subclass through GetRequestData. It then
 * passes every group to a per-kind factory method through the shared read or write loop, which
 * stamps each non-null request with a fresh Id. The full mapping set given to the constructor is
 * handed to every request-data object. Write requests take their values from the IParameterAccess
 * while the request is built, and coefficient requests also read the device bus address from the
 * network data.
 */
namespace Brasatra.MpcSpecific.Dtm.TransactionCreation
{
    using System.Collections.Generic;
    using System;
    using System.Collections.ObjectModel;
    using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
    using Fdt.Communication;
    using Fdt.Communication.Modbus;
    using Fdt.Dtm.Network;
    using SydaRio.DtmManager.Parameter.ParameterAccess;
    using System.Globalization;

    /// <summary>
    /// Keeps only the two constructor arguments as state, so one instance can build requests
    /// repeatedly, and each public call returns a newly built list.
    /// </summary>
    internal class MpcModbusTransactionCreator : IMpcTransactionCreator
    {
        #region Fields

        /// <summary>
        /// Complete mapping set that is copied into the Mappings property of every request-data
        /// object; it is separate from the per-call lists that decide which registers a request
        /// covers.
        /// </summary>
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;
        /// <summary>
        /// Read only while a coefficient request is built; it is not null-checked here, so a null
        /// value first fails inside GetDeviceModbusAddress.
        /// </summary>
        private readonly INetworkData _networkData;

        #endregion

        #region Constructors

        public MpcModbusTransactionCreator(IEnumerable<ModbusParameterMappingBase> mappings, INetworkData networkData)
        {
            {
                // Only mappings is validated; networkData is accepted as given, and each per-call
                // list is checked again in GetRequestData.
                if (mappings == null)
                {
                    throw new ArgumentNullException("mappings");
                }
            }

            this._mappings = mappings;
            this._networkData = networkData;
        }

        #endregion

        #region ===[IMpcTransactionCreator methods]

        public IEnumerable<TransactionRequest> CreateReadHoldingRegistersRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings)
        {
            // Each group holds one mapping in practice, because MpcReadHoldingRegistersRequestData
            // turns optimization off and so never accepts a following mapping as sequential.
            IEnumerable<MpcModbusTransactionRequestData> requestDataQueue = this.GetRequestData<MpcReadHoldingRegistersRequestData>(mappings);

            // The method group becomes a CreateReadTransactionRequestHandler, so the shared loop
            // calls CreateReadHoldingRegistersRequest once per group.
            return this.CreateReadTransactionRequests(requestDataQueue, this.CreateReadHoldingRegistersRequest);
        }
                
        public IEnumerable<TransactionRequest> CreateWriteHoldingRegisterRequest(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess)
        {
            // How many mappings share a group is decided by MpcWriteHoldingRegistersRequestData's
            // own IsSequentialParameterMapping result.
            IEnumerable<MpcModbusTransactionRequestData> requestDataQueue = this.GetRequestData<MpcWriteHoldingRegistersRequestData>(mappings);

            // parameterAccess is passed through so each group's values are read while its request
            // is built.
            return this.CreateWriteTransactionRequests(requestDataQueue, parameterAccess, this.CreateWriteHoldingRegisterRequest);
        }

        public IEnumerable<TransactionRequest> CreateWriteCoefficientsRequests(ReadOnlyCollection<ModbusParameterMappingBase> mappings, IParameterAccess parameterAccess)
        {
            // Each group holds one mapping because MpcWriteCoefficientsRequestData turns
            // optimization off, and its GetRequestData override rebuilds that group by address.
            IEnumerable<MpcModbusTransactionRequestData> requestDataQueue = this.GetRequestData<MpcWriteCoefficientsRequestData>(mappings);

            return this.CreateWriteTransactionRequests(requestDataQueue, parameterAccess, this.CreateWriteCoefficientsRequest);
        }

        public IEnumerable<TransactionRequest> CreateReadCoefficientsRequests(ReadOnlyCollection<ModbusParameterMappingBase> coefficientsRegisterParameterMappings)
        {
            IEnumerable<MpcModbusTransactionRequestData> requestDataQueue = this.GetRequestData<MpcReadCoefficientsRequestData>(coefficientsRegisterParameterMappings);
            // Read-coefficient requests get the same Id format as read-holding requests, a GUID
            // followed by the request type name.
            return this.CreateReadTransactionRequests(requestDataQueue, this.CreateReadCoefficientsRequests);
        }        

        #endregion

        #region Private Methods
        /// <summary>
        /// Lets one loop serve the read factories: it takes a group and returns a request, or null
        /// to produce nothing for that group.
        /// </summary>
        private delegate TransactionRequest CreateReadTransactionRequestHandler(MpcModbusTransactionRequestData requestData);

        /// <summary>
        /// Write counterpart of the read delegate; the extra IParameterAccess argument supplies the
        /// values to write.
        /// </summary>
        private delegate TransactionRequest CreateWriteTransactionRequestHandler(MpcModbusTransactionRequestData requestData, IParameterAccess parameterAccess);

        /// <summary>
        /// Get the request data list from the collection of <see cref="ModbusParameterMappingBase"/>.
        /// </summary>
        /// <typeparam name="T">The type of request data.</typeparam>
        /// <param name="mappings">The collection of <see cref="ModbusParameterMappingBase"/>.</param>
        /// <returns>The collection of <see cref="MpcModbusTransactionRequestData"/>.</returns>
        /// <exception cref="ArgumentNullException">The argument <paramref name="mappings"/> is null.</exception>
        private IEnumerable<MpcModbusTransactionRequestData> GetRequestData<T>(ReadOnlyCollection<ModbusParameterMappingBase> mappings) where T : MpcModbusTransactionRequestData, new()
        {
            if (mappings == null)
            {
                // Throws rather than returning an empty list, so a null list is never treated as
                // "nothing to request".
                throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "mappings."));
            }

            // An empty list yields an empty group list, and the public methods then return an
            // empty request list without touching the network data.
            if (mappings.Count <= 0)
            {
                return new List<MpcModbusTransactionRequestData>();
            }

            List<MpcModbusTransactionRequestData> requestDataQueue = new List<MpcModbusTransactionRequestData>();
            // The first group is seeded with the first mapping, so IsSequentialParameterMapping
            // never sees an empty group and always has an end address to compare against.
            T requestData = new T { Mappings = this._mappings };
            requestData.Add(mappings[0]);

            for (int i = 1; i < mappings.Count; i++)
            {
                ModbusParameterMappingBase mapping = mappings[i];
                // The test looks only at the current group's end address, so the callers' order of
                // mappings decides the groups. Example: read-holding mappings at addresses 10, 11
                // and 20 give three groups, because optimization is off and every test returns
                // false.
                if (!requestData.IsSequentialParameterMapping(mapping))
                {
                    // The finished group is flushed through its own GetRequestData, which may
                    // return more than one object or a rebuilt copy, so the queue can differ from
                    // the group count.
                    requestDataQueue.AddRange(requestData.GetRequestData());
                    // A new group gets the full mapping set again, and the mapping that failed the
                    // test becomes its first entry on the next line.
                    requestData = new T { Mappings = this._mappings };
                }

                requestData.Add(mapping);
            }

            // Flushes the last group, which holds at least one mapping because the list had a
            // first element.
            requestDataQueue.AddRange(requestData.GetRequestData());
            return requestDataQueue;
        }

        /// <summary>
        /// Create the <see cref="ModbusReadHoldingRegistersRequest"/> based on the <see cref="MpcModbusTransactionRequestData"/>.
        /// </summary>
        /// <param name="requestData">The <see cref="MpcModbusTransactionRequestData"/>.</param>
        /// <returns>The <see cref="TransactionRequest"/>.</returns>        
        /// <exception cref="ArgumentException">The type of request data is not <see cref="MpcReadRegistersRequestData"/> type.</exception>
        private TransactionRequest CreateReadHoldingRegistersRequest(MpcModbusTransactionRequestData requestData)
        {
            // The cast accepts any MpcReadRegistersRequestData subclass, including the coefficient
            // type, and rejects the write types with an ArgumentException.
            var readHoldingRegistersRequestData = requestData as MpcReadRegistersRequestData;
            if (readHoldingRegistersRequestData == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadRegisterRequestData type."));
            }

            // Example: one mapping at address 10 with BitPosition 0 and BitLength 32 ends at 10 +
            // 31/16 = 11, so the request reads 2 registers from 10.
            return new ModbusReadHoldingRegistersRequest(readHoldingRegistersRequestData.GetStartAddress(), readHoldingRegistersRequestData.GetQuantity());
        }

        /// <summary>
        /// Create the <see cref="TransactionRequest"/> based on <see cref="MpcModbusTransactionRequestData"/>.
        /// </summary>
        /// <param name="requestData">The <see cref="MpcModbusTransactionRequestData"/>.</param>
        /// <returns>The <see cref="TransactionRequest"/>.</returns>
        /// <exception cref="ArgumentException">The type of request data is not <see cref="MpcReadCoefficientsRequestData"/> type.</exception>
        private TransactionRequest CreateReadCoefficientsRequests(MpcModbusTransactionRequestData requestData)
        {
            var readCoefficientsRequestData = requestData as MpcReadCoefficientsRequestData;
            if (readCoefficientsRequestData == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of request data is not ReadRegisterRequestData type."));
            }

            // Unlike the holding-register read, this request also carries the device bus address,
            // which comes from the network data on every call.
            return Commands.Create.BuildModbusReadCoefficientsReqestByType(this.GetDeviceModbusAddress(), readCoefficientsRequestData.GetStartAddress(), readCoefficientsRequestData.GetQuantity());
            
        }

        /// <summary>
        /// Create the <see cref="TransactionRequest"/> based on the <see cref="MpcModbusTransactionRequestData"/>.
        /// </summary>
        /// <param name="requestData">The <see cref="MpcModbusTransactionRequestData"/>.</param>
        /// <param name="parameterAccess">The <see cref="IParameterAccess"/>.</param>
        /// <returns>The <see cref="TransactionRequest"/>.</returns>        
        /// <exception cref="ArgumentException">The type of request data is not <see cref="MpcWriteHoldingRegistersRequestData"/> type.</exception>
        private TransactionRequest CreateWriteHoldingRegisterRequest(MpcModbusTransactionRequestData requestData, IParameterAccess parameterAccess)
        {
            var writeHoldingRegisterRequestData = requestData as MpcWriteHoldingRegistersRequestData;
            if (writeHoldingRegisterRequestData == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of request data is not WriteRegisterRequestData type."));
            }

            // Stays null when the request type matches no case, and the write loop then drops that
            // group without an error.
            TransactionRequest transactionRequest = null;
            MpcWriteHoldingRegistersRequestData.RequestType requestType = writeHoldingRegisterRequestData.GetRequestType();
            // Values are read once before the switch; the mask and single-register cases use only
            // the first element, so an empty array makes those cases throw
            // IndexOutOfRangeException.
            ushort[] values = writeHoldingRegisterRequestData.GetValue(parameterAccess);
            ushort address = writeHoldingRegisterRequestData.GetStartAddress();

            switch (requestType)
            {
                case MpcWriteHoldingRegistersRequestData.RequestType.MaskWriteRegisterRequest:
                    {
                        ushort andMask = writeHoldingRegisterRequestData.GetAndMaskData();
                        // The parameter value becomes the OR mask, and the AND mask from the
                        // request data decides which existing register bits survive.
                        ushort orMask = values[0];
                        transactionRequest = new ModbusMaskWriteRegisterRequest(address, andMask, orMask);
                        break;
                    }
                case MpcWriteHoldingRegistersRequestData.RequestType.WriteSingleRegisterRequest:
                    {
                        transactionRequest = new ModbusWriteSingleRegisterRequest(address, values[0]);
                        break;
                    }
                case MpcWriteHoldingRegistersRequestData.RequestType.WriteMultipleRegistersRequest:
                    {
                        // Sends the whole value array, so the register count follows the array
                        // length the request data returns.
                        transactionRequest = new ModbusWriteMultipleRegistersRequest(address, values);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return transactionRequest;
        }

        /// <summary>
        /// Create the <see cref="TransactionRequest"/> based on the <see cref="MpcModbusTransactionRequestData"/>.
        /// </summary>
        /// <param name="requestData">The <see cref="MpcModbusTransactionRequestData"/>.</param>
        /// <param name="parameterAccess">The <see cref="IParameterAccess"/>.</param>
        /// <returns>The <see cref="TransactionRequest"/>.</returns>        
        /// <exception cref="ArgumentException">The type of request data is not <see cref="MpcWriteCoefficientsRequestData"/> type.</exception>
        private TransactionRequest CreateWriteCoefficientsRequest(MpcModbusTransactionRequestData requestData, IParameterAccess parameterAccess)
        {
            var writeCoefficientsRequestData = requestData as MpcWriteCoefficientsRequestData;
            if (writeCoefficientsRequestData == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The type of request data is not WriteRegisterRequestData type."));
            }

            // GetValue returns the byte-swapped image of the first two registers that the
            // coefficient write command takes.
            byte[] values = writeCoefficientsRequestData.GetValue(parameterAccess);
            ushort address = writeCoefficientsRequestData.GetStartAddress();
            return Commands.Create.BuildModbusWriteCoefficientsReqestByType(this.GetDeviceModbusAddress(), address, values);
        }

        /// <summary>
        /// Creates the read transaction requests based on the request data collection.
        /// </summary>
        /// <param name="requestDataCollection">The <see cref="MpcModbusTransactionRequestData"/> collection.</param>
        /// <param name="handler">The <see cref="CreateReadTransactionRequestHandler"/> handler.</param>
        /// <returns>The <see cref="TransactionRequest"/> collection.</returns>
        private IEnumerable<TransactionRequest> CreateReadTransactionRequests(IEnumerable<MpcModbusTransactionRequestData> requestDataCollection, CreateReadTransactionRequestHandler handler)
        {
            List<TransactionRequest> requestQueue = new List<TransactionRequest>();
            foreach (MpcModbusTransactionRequestData requestData in requestDataCollection)
            {
                // A null handler gives an empty list rather than an exception.
                if (handler != null)
                {
                    TransactionRequest request = handler(requestData);

                    // Null results are skipped, so the returned list can be shorter than the group
                    // list.
                    if (request != null)
                    {                        
                        // The Id is a new GUID, an underscore and the runtime type name such as
                        // ModbusReadHoldingRegistersRequest, so every read Id is unique and shows
                        // its request kind.
                        request.Id = Guid.NewGuid().ToString() + "_" + request.GetType().Name;
                        requestQueue.Add(request);
                        
                    }
                }
            }

            return requestQueue;
        }

        /// <summary>
        /// Creates the write transaction requests based on the request data collection.
        /// </summary>
        /// <param name="requestDataCollection">The <see cref="MpcModbusTransactionRequestData"/> collection.</param>
        /// <param name="parameterAccess">The <see cref="IParameterAccess"/>.</param>
        /// <param name="handler">The <see cref="CreateWriteTransactionRequestHandler"/> handler.</param>
        /// <returns>The <see cref="TransactionRequest"/> collection.</returns>
        private IEnumerable<TransactionRequest> CreateWriteTransactionRequests(IEnumerable<MpcModbusTransactionRequestData> requestDataCollection, IParameterAccess parameterAccess, CreateWriteTransactionRequestHandler handler)
        {
            List<TransactionRequest> requestQueue = new List<TransactionRequest>();
            foreach (MpcModbusTransactionRequestData requestData in requestDataCollection)
            {
                if (handler != null)
                {
                    TransactionRequest request = handler(requestData, parameterAccess);
                    if (request != null)
                    {
                        // Write Ids are a bare GUID, without the type-name suffix the read loop
                        // appends.
                        request.Id = Guid.NewGuid().ToString();
                        requestQueue.Add(request);
                    }
                }
            }

            return requestQueue;
        }

        private byte GetDeviceModbusAddress() 
        {
            // Takes the address of the first device under the first active protocol; an empty
            // collection there fails at the index, and Convert.ToByte throws when the address lies
            // outside 0 to 255.
            return Convert.ToByte(_networkData.GetAddressInfo(_networkData.ActiveProtocols[0].ProtocolId).DeviceAddresses[0].Address);
        }


        #endregion
    }
}
