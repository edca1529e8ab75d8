using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Fdt;
using Fdt.Communication;

using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Communication.Modbus.Resources;
using SydaRio.DtmManager.Communication.Modbus.TransactionCreation;
using SydaRio.DtmManager.Communication.Modbus.TransactionMapping;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Types;

namespace SydaRio.DtmManager.Communication.Modbus
{

    /// <summary>
    /// Implements the <see cref="IModbusBusMappingJobStateAccessor" /> to
    /// provide information about the state of the processed MODBUS bus mapping
    /// job.
    /// </summary>
    public class ModbusBusMappingJob : BusMappingJobBase,
                                       IModbusBusMappingJobStateAccessor
    {
        #region Fields

        /// <summary>
        /// The same collection the model keeps; adding mappings to the model after this job is
        /// created changes what this job sees.
        /// </summary>
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;
        private readonly ModbusBusMappingConfiguration _busMappingConfig;
        /// <summary>
        /// Key is the id of a write request, value the ids that must be preread before that write;
        /// filled only while the preread check runs.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<string>>
            _writeAndPrereadMapping;
        /// <summary>
        /// Ids of write requests whose preread failed or whose neighbours could not be read; such
        /// writes are dropped from the normal pass.
        /// </summary>
        private readonly List<string> _parametersCanNotBeWritten;
        private int _percentTransactionsCreation;
        /// <summary>
        /// Starts true so the first call of CreateTransactionRequests is accepted; set false once
        /// the normal requests are built.
        /// </summary>
        private bool _needMoreTransactions = true;
        /// <summary>
        /// True only between building preread requests and building the normal requests;
        /// CanBeMapped and SetDependentParametersToInsecureState change behaviour on it.
        /// </summary>
        private bool _processingPrereadRequests;
        /// <summary>
        /// Ensures the preread check runs at most once per job, so the second call goes straight to
        /// the normal requests.
        /// </summary>
        private bool _prereadRequestsChecked;

        #endregion

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="basicInitData">Basic data to initialize
        /// this instance.</param>
        /// <param name="mappings">Mappings between
        /// MODBUS <see cref="Parameter" />s and their bit
        /// representation within the MODBUS <see cref="Transaction" />s.
        /// </param>
        /// <param name="busMappingConfig">MODBUS mapping configuration.
        /// </param>
        /// <exception cref="ArgumentNullException">The specified bus mapping
        /// configuration is null.</exception>
        internal ModbusBusMappingJob(
            BusMappingJobBasicInitData basicInitData,
            IEnumerable<ModbusParameterMappingBase> mappings,
            ModbusBusMappingConfiguration busMappingConfig)
            : base(basicInitData)
        {
            if (busMappingConfig == null)
            {
                throw new ArgumentNullException("busMappingConfig");
            }
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            _busMappingConfig = busMappingConfig;
            _mappings = mappings;
            _writeAndPrereadMapping =
                new Dictionary<string, IEnumerable<string>>();
            _parametersCanNotBeWritten = new List<string>();
        }

        /// <see cref="IModbusBusMappingJobStateAccessor.CanBeMapped" />
        public bool CanBeMapped(string parameterId)
        {
            // During the preread pass only reads may be mapped back, so a response touching a
            // parameter that is being written is refused.
            if (_processingPrereadRequests)
            {
                // In the preread request processing mode, just read-requests
                // should created.
                if (IsParameterToWrite(parameterId))
                {
                    return false;
                }
                return true;
            }

            // Parameters which set to insecure are disallowed to be written.
            if (IsParameterCanNotBeWritten(parameterId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the parameter which are mapped into the same MODBUS address
        /// like the specified parameter to error state. This is required only
        /// in the preread mode. Because if the reading from the MODBUS fails
        /// all the parameters need to be read here.
        /// But they are written afterwards. They would destroy other
        /// parameters in the MODBUS register.
        /// For example, the parameter OperatingHours has two Parameters
        /// OperatingHoursLSB and OperatingHoursMSB which are mapped into the
        /// same address. So, to write OperatingHoursLBS the register which
        /// also contains OperatingHoursMSB need to be read first.
        /// But if this reading request fails. Writing this register later
        /// would destroy OperatingHoursMSB (which would be set to 0).
        /// </summary>
        /// <param name="parameterFailedToRead">If the read of the specified
        /// parameter fails, the parameter which are mapped into the same
        /// MODBUS adresse will be set to error state.</param>
        /// <param name="errorMessage">The specified error will be set within
        /// the error property of the each parameter which will be set
        /// to error state.</param>
        public void SetDependentParametersToInsecureState(
            string parameterFailedToRead, string errorMessage)
        {
            // Outside the preread pass, or when the failed parameter is itself being written, no
            // write depends on it as a preread.
            if (!_processingPrereadRequests ||
                IsParameterToWrite(parameterFailedToRead))
            {
                return;
            }

           // One failed read may block several writes, since the same neighbour can be listed for
           // more than one write.
           foreach (var kvp in _writeAndPrereadMapping)
            {
                // If the parameter is already set to insecure, it is not
                // necessary to do this process again.
                if (_parametersCanNotBeWritten.Exists(_ =>
                            _ == kvp.Key))
                {
                    continue;
                }

                foreach (string prereadParameter in kvp.Value)
                {
                    if (prereadParameter == parameterFailedToRead)
                    {
                        SetParameterToInsecure(kvp.Key, errorMessage);
                        // Recorded so GetPerformableWriteRequests leaves this write out of the
                        // normal pass.
                        _parametersCanNotBeWritten.Add(kvp.Key);
                    }
                }
            }
        }

        #region IModbusBusMappingJobStateAccessor Members

        /// <summary>
        /// Gets the MODBUS bus mapping configuration.
        /// </summary>
        internal ModbusBusMappingConfiguration BusMappingConfig
        {
            get
            {
                return _busMappingConfig;
            }
        }

        /// <summary>
        /// Gets the available parameter mappings.
        /// </summary>
        internal IEnumerable<ModbusParameterMappingBase> Mappings
        {
            get
            {
                return _mappings;
            }
        }

        #region IBusMappingJobStateAccessor Members

        /// <see cref="IBusMappingJobStateAccessor.NeedMoreTransactions" />
        public override bool NeedMoreTransactions
        {
            get
            {
                return _needMoreTransactions;
            }
        }

        /// <see
        /// cref="IBusMappingJobStateAccessor.PercentTransactionsCreation" />
        public override int PercentTransactionsCreation
        {
            get
            {
                return _percentTransactionsCreation;
            }
        }

        #endregion IBusMappingJobStateAccessor Members

        #endregion IModbusBusMappingJobStateAccessor Members

        #region BusMappingJobBase overloads

        #region Create Transaction Requests

        /// <see cref="BusMappingJobBase.CreateTransactionRequests" />
        protected override FdtList<TransactionRequest> CreateTransactionRequests(
            )
        {
            try
            {
                // A job runs at most two passes (preread, then normal); a call after the last pass
                // is an error, not an empty list.
                if (!_needMoreTransactions)
                {
                    throw new TransactionRequestCreationException(
                        "No more transaction requests are needed.");
                }

                // All Write-Requests should be performed, if they are not
                // listed within the _parametersCanNotBeWritten.
                // When the significant parameter is in insecure mode, writing
                // on this parameter is prohibited.
                // TransactionRequests for each processable WriteRequest
                // will be sent to the device in the same interaction like
                // normal ReadRequests.

                var transactionCreator =
                    ModbusBusMappingFactory.CreateModbusTransactionCreator(
                        this);

                // For masked write function, preread requests are required.
                if (PrereadRequestCheckingNeeded())
                {
                    // Marked before the work so that even if building fails, the next call does
                    // not run the preread check again.
                    PrereadRequestChecked();

                    var listPrereadParameters =
                        GetPrereadParameters(WriteRequests);
                    // No write shares a register with an uncertain neighbour, so the preread pass
                    // is skipped and the whole job completes in one pass.
                    if (listPrereadParameters.Count == 0)
                    {
                        // No preread needed.
                        _needMoreTransactions = false;
                        _processingPrereadRequests = false;
                        var transactionRequests =
                            CreateNormalTransactionRequests(transactionCreator);
                        _percentTransactionsCreation = 100;
                        return transactionRequests;
                    }

                    // Progress reports 50 here because a second pass with the normal requests
                    // always follows.
                    _processingPrereadRequests = true;
                    var prereadTransactionRequests = CreatePrereadTransactionRequests(
                        transactionCreator, listPrereadParameters);
                    _percentTransactionsCreation = 50;
                    return prereadTransactionRequests;
                }

                // Reached when mask write is supported or the preread pass is already done; this
                // is the final pass.
                _needMoreTransactions = false;
                _processingPrereadRequests = false;
                var normalTransactionRequests =
                    CreateNormalTransactionRequests(transactionCreator);
                _percentTransactionsCreation = 100;
                return normalTransactionRequests;
            }
            catch (BusMappingException exception)
            {
                BusMappingLogger.LogError(exception);
                throw;
            }
            catch (Exception exception)
            {
                BusMappingLogger.LogError(exception);
                throw new TransactionRequestCreationException(
                    "Failed to create MODBUS TransactionRequests.", exception);
            }
        }

        /// <summary>
        /// Checks if any write request are masked requests and check
        /// preread is required.
        /// </summary>
        /// <returns>True if preread check is required.</returns>
        private bool PrereadRequestCheckingNeeded()
        {
            // Only devices without the mask write function need prereads; otherwise the device can
            // write single bits of a register itself.
            return _busMappingConfig.MaskWriteNotSupport &&
                    !_prereadRequestsChecked;
        }

        /// <summary>
        /// Marks the preread check as done.
        /// </summary>
        private void PrereadRequestChecked()
        {
            _prereadRequestsChecked = true;
        }

        /// <summary>
        /// Checks if any write requests are masked-write requests.
        /// And list the parameters which need to be read firstly.
        /// Some write requests will destroy the value of other parameters,
        /// because of they are mapped into the same MODBUS address.
        /// In this case, before these write requests are sent, the destroyed
        /// parameters must be read firstly. Actually, the mask-write function
        /// is nothing else than read-write process.
        /// </summary>
        /// <param name="parameterWriteRequests">Write requests.</param>
        /// <returns>The list of parameters need to be read firstly.</returns>
        private List<string> GetPrereadParameters(
            IEnumerable<ParameterWriteRequest> parameterWriteRequests)
        {
            var prereadParameterList = new List<string>();

            // masked write requests.
            if (_busMappingConfig.MaskWriteNotSupport)
            {
                foreach (var parameterWriteRequest in parameterWriteRequests)
                {
                    // Per-write list, kept apart from the merged list so the dictionary can tell
                    // which write depends on which reads.
                    var prereadParameters = new List<string>();

                    var mapping = GetCorrespondingParameterMapping(
                        parameterWriteRequest.ParameterId);

                    // A null mapping (no mapping for this id) fails the type test and so needs no
                    // preread.
                    if (NeedMaskWriteFunction(mapping))
                    {
                        // Check if other parameters are mapped into this
                        // same MODBUS address.
                        prereadParameters.AddRange(
                            GetParametersNeedToReadFirst(mapping));
                    }

                    // Writes without neighbours to read are not stored, so they can never be
                    // blocked by a failed preread.
                    if (prereadParameters.Count > 0)
                    {
                        // Prepare list of preread parameters.
                        SaveIntoPrereadParameterList(
                            prereadParameterList, prereadParameters);

                        // Save the write request and the corresponding
                        // preread-parameters into the dictionary. If some pre-
                        // read requests fail, the corresponding write will not
                        // be performed.
                        _writeAndPrereadMapping.Add(
                            parameterWriteRequest.ParameterId,
                            prereadParameters);
                    }
                }
            }
            return prereadParameterList;
        }

        /// <summary>
        /// Returns the corresponding <see cref="ParameterMapping" /> of
        /// the request <see cref="Parameter" />.
        /// </summary>
        /// <returns>The corresponding <see cref="ParameterMapping" />.</returns>
        private ModbusParameterMappingBase
            GetCorrespondingParameterMapping(string parameterId)
        {
            return _mappings.FirstOrDefault(it => it.ParameterId == parameterId);
        }

        /// <summary>
        /// Checks if the given <see cref="ParameterMapping" /> needs to use the
        /// mask-write function. Note that this function is applied to
        /// HoldingRegisterParameterMapping only.
        /// </summary>
        /// <param name="mapping">The mapping to check.</param>
        /// <returns>True if needed.</returns>
        private bool NeedMaskWriteFunction(ModbusParameterMappingBase mapping)
        {
            // A holding register is 16 bits wide; a mapping of fewer bits, e.g. 8 bits at position
            // 0, shares the register with other bits that a full write would overwrite.
            return (mapping is HoldingRegisterParameterMappingBase &&
                    mapping.BitLength < 16);
        }

        /// <summary>
        /// Returns the parameters which are mapped into the same MODBUS
        /// adresse with the specified parameter. This search should be done
        /// only in the preread mode.
        /// </summary>
        /// <param name="parameterToWrite">The mapping of the parameter to
        /// write.</param>
        /// <returns>The ids of the parameters to read first.</returns>
        private IEnumerable<string>
            GetParametersNeedToReadFirst(
                ModbusParameterMappingBase parameterToWrite)
        {
            var parameters = new List<string>();

            // A linear scan over all mappings for each write, so the cost grows with writes times
            // mappings.
            foreach (var mapping in _mappings)
            {
                // Check all parameters in the same register, except the
                // parameter to write itself.
                if (IsParameterInSameRegister(mapping, parameterToWrite))
                {
                    // Parameters in WriteRequest can't be used as prereads.
                    if (IsParameterToWrite(mapping.ParameterId))
                    {
                        continue;
                    }
                    // Only parameters with an uncertain value need a preread.
                    if (IsInsecureParameter(mapping.ParameterId))
                    {
                        parameters.Add(mapping.ParameterId);
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Checks if the specified parameter already exists in list of
        /// write request.
        /// </summary>
        /// <param name="parameterId">The parameter to check.</param>
        private bool IsParameterToWrite(string parameterId)
        {
            return WriteRequests.Any(writeRequest =>
                    writeRequest.ParameterId == parameterId);
        }

        /// <summary>
        /// Checks if the value of parameter is in insecure state.
        /// </summary>
        /// <param name="parameterId">The parameter to check.</param>
        /// <returns>True if the status of parameter is insecure.</returns>
        private bool IsInsecureParameter(string parameterId)
        {
            // Need to check runtime state of parameter.
            IParameter param = WorkingCopy.ParameterAccess.GetParameter(parameterId);

            // Treated as certain when the parameter is unknown or has no DataUncertain value,
            // since the fallback passed is false.
            if (param != null && param.TryGetValue((ushort)ParameterPropertyId.DataUncertain, false))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the parameter is set to insecure.
        /// </summary>
        /// <param name="parameterId">The parameter to check.</param>
        /// <returns>True if the parameter must not be written.</returns>
        private bool IsParameterCanNotBeWritten(string parameterId)
        {
            return _parametersCanNotBeWritten.Exists(item =>
                        item == parameterId);
        }

        /// <summary>
        /// Checks if the two parameters are mapped into the same
        /// MODBUS register.
        /// </summary>
        private bool IsParameterInSameRegister(
            ModbusParameterMappingBase parameterToCheck,
            ModbusParameterMappingBase comparingParameter)
        {
            // Only the address is compared, not bit position or mapping type, so every mapping at
            // the same address counts as a neighbour.
            return (parameterToCheck.Address == comparingParameter.Address &&
                parameterToCheck.ParameterId != comparingParameter.ParameterId);
        }

        /// <summary>
        /// Adds the specified list of parameter ids into the list of
        /// preread requests.
        /// </summary>
        /// <param name="prereadParameterList">Preread parameter list.</param>
        /// <param name="prereadParameters">Parameter list which should be
        /// read firstly.</param>
        private void SaveIntoPrereadParameterList(
            List<string> prereadParameterList,
            IEnumerable<string> prereadParameters)
        {
            foreach (var prereadParameter in prereadParameters)
            {
                // Keeps each id once when several writes share the same neighbour, so it is read
                // only once.
                if (!prereadParameterList.Exists(item =>
                            item == prereadParameter))
                {
                    prereadParameterList.Add(prereadParameter);
                }
            }
        }

        /// <summary>
        /// Creates preread requests.
        /// </summary>
        private FdtList<TransactionRequest> CreatePrereadTransactionRequests(
            IModbusTransactionCreator transactionCreator,
            IEnumerable<string> prereadParameters)
        {
            var transactionRequests = new FdtList<TransactionRequest>();
            var mappingList = GetCorrespondingParameterMappings(
                prereadParameters);

            // All preread requests are HoldingRegisters reads.
            transactionRequests.AddRange(
                transactionCreator.CreateReadHoldingRegistersRequests(
                    mappingList));
            return transactionRequests;
        }

        /// <summary>
        /// Gets corresponding <see cref="ParameterMapping" />s of
        /// the specified <see cref="Parameter" />s.
        /// </summary>
        /// <param name="parameterIds">List of parameter ids.</param>
        /// <returns>The corresponding <see cref="ParameterMapping" />s.</returns>
        private ReadOnlyCollection<ModbusParameterMappingBase>
            GetCorrespondingParameterMappings(IEnumerable<string> parameterIds)
        {
            var mappingList = new List<ModbusParameterMappingBase>();

            foreach (var parameterId in parameterIds)
            {
                var mapping = GetCorrespondingParameterMapping(parameterId);
                // A missing mapping does not stop the job; the parameter is marked uncertain with
                // an error and left out.
                if (mapping != null)
                {
                    // a ParameterMapping has been found
                    mappingList.Add(mapping);
                }
                else
                {
                    // no ParameterMapping has been found
                    SetParameterToInsecure(parameterId,
                        TextResources.MissingCorrespondingParameterMapping);
                    BusMappingLogger.LogError(string.Format(
                        "Missing ParameterMapping of parameter '{0}'.",
                        parameterId));
                }
            }

            return mappingList.AsReadOnly();
        }

        private FdtList<TransactionRequest> CreateNormalTransactionRequests(
            IModbusTransactionCreator transactionCreator)
        {
            var transactionRequests = new FdtList<TransactionRequest>();

            // Write requests.
            if (WriteRequests.Count > 0)
            {
                // Writes blocked by a failed preread are dropped here; their preread neighbours
                // were still read in the first pass.
                var writeRequests =
                    GetPerformableWriteRequests(WriteRequests);

                var mappings =
                    GetCorrespondingParameterMappings(writeRequests);

                // classify the ParameterMappings by their MODBUS function
                var classifier =
                    new ModbusParameterMappingClassifier(mappings);

                // Coil writes are added before holding register writes and all writes before
                // reads, which sets the order of the requests in the list.
                transactionRequests.AddRange(
                    transactionCreator.CreateWriteCoilRequests(
                        classifier.CoilParameterMappings,
                            WorkingCopy.ParameterAccess));

                transactionRequests.AddRange(
                    transactionCreator.CreateWriteHoldingRegisterRequest(
                        classifier.HoldingRegisterParameterMappings,
                            WorkingCopy.ParameterAccess));
            }

            // Read requests.
            if (ReadRequests.Count > 0)
            {
                var mappings =
                    GetCorrespondingParameterMappings(ReadRequests);

                var classifier =
                    new ModbusParameterMappingClassifier(mappings);
                    
                transactionRequests.AddRange(
                    transactionCreator.CreateReadCoilRequests(
                        classifier.CoilParameterMappings));

                transactionRequests.AddRange(
                    transactionCreator.CreateReadDiscreteInputsRequests(
                        classifier.DiscreteInputParameterMappings));

                transactionRequests.AddRange(
                    transactionCreator.CreateReadHoldingRegistersRequests(
                        classifier.HoldingRegisterParameterMappings));

                transactionRequests.AddRange(
                    transactionCreator.CreateReadInputRegistersRequests(
                        classifier.InputRegisterParameterMappings));
            }

            return transactionRequests;
        }

        /// <summary>
        /// Returns all write requests which can be performed actually.
        /// </summary>
        private IEnumerable<ParameterRequest> GetPerformableWriteRequests(
            IEnumerable<ParameterWriteRequest> writeRequests)
        {
            var performableWriteRequests = new List<ParameterRequest>();
            foreach (var writeRequest in writeRequests)
            {
                if (IsPerformableWriteRequest(writeRequest))
                {
                    performableWriteRequests.Add(writeRequest);
                }
            }
            return performableWriteRequests;
        }

        /// <summary>
        /// Gets corresponding <see cref="ParameterMapping" />s of
        /// the <see cref="ParameterRequest" />s.
        /// </summary>
        /// <param name="parameterRequests">Parameter requests.</param>
        /// <returns>The corresponding <see cref="ParameterMapping" />s.</returns>
        private IEnumerable<ModbusParameterMappingBase>
            GetCorrespondingParameterMappings(
                IEnumerable<ParameterRequest> parameterRequests)
        {
            List<ModbusParameterMappingBase> mappings =
                                new List<ModbusParameterMappingBase>();

            foreach (var parameterRequest in parameterRequests)
            {
                var mapping = _mappings.FirstOrDefault(it =>
                                            it.ParameterId == parameterRequest.ParameterId);

                if (mapping != null)
                {
                    // a ParameterMapping has been found
                    mappings.Add(mapping);
                }
                else
                {
                    // no ParameterMapping has been found
                    SetParameterToInsecure(parameterRequest.ParameterId,
                        TextResources.MissingCorrespondingParameterMapping);
                    BusMappingLogger.LogError(string.Format(
                        "Missing ParameterMapping of parameter '{0}'.",
                        parameterRequest.ParameterId));
                }
            }

            return mappings;
        }

        #endregion Create Transaction Requests

        #region Map Transaction Responses

        /// <see cref="BusMappingJobBase.MapTransactionResponses" />
        protected override void MapTransactionResponses(
            FdtList<TransactionResponse> results,
            FdtList<TransactionRequest> requests)
        {
            try
            {
                if (results == null)
                {
                    throw new ArgumentNullException("results");
                }

                if (requests == null)
                {
                    throw new ArgumentNullException("requests");
                }

                var transactionMapper =
                    ModbusBusMappingFactory.CreateModbusTransactionMapper(this);

                // Each response is mapped against the full request list so the mapper can match it
                // to the request that produced it.
                foreach (TransactionResponse result in results)
                {
                    transactionMapper.MapToParameters(result, requests,
                        _mappings, WorkingCopy.ParameterAccess);
                }

                // Only after the preread pass is the decision for a second pass made; after the
                // normal pass _needMoreTransactions is already false.
                if (_processingPrereadRequests)
                {
                    _needMoreTransactions = IsMoreTransactionNeeded();
                }
            }
            catch (BusMappingException exception)
            {
                BusMappingLogger.LogError(exception);
                throw;
            }
            catch (Exception exception)
            {
                BusMappingLogger.LogError(exception);
                throw new TransactionResponseMappingException(
                    "Failed to analyze MODBUS TransactionResponses.", exception);
            }
        }

        private void SetParameterToInsecure(string parameterId, string errorInfo)
        {
            IParameter param = WorkingCopy.ParameterAccess.GetParameter(parameterId);
            if (param != null)
            {
                // Properties are set only where the parameter has them; a parameter without them
                // is left unchanged.
                if (param.HasProperty((ushort)ParameterPropertyId.DataUncertain))
                {
                    param.SetProperty((ushort)ParameterPropertyId.DataUncertain, true);
                }
                if (param.HasProperty((ushort)ParameterPropertyId.ErrorInfo))
                {
                    param.SetProperty((ushort)ParameterPropertyId.ErrorInfo, errorInfo);
                }
            }
        }

        /// <summary>
        /// Checks whether more transaction is needed from ReadRequest and from
        /// remaining WriteRequest.
        /// Preread requests are listed within the ReadRequests.
        /// </summary>
        /// <returns>True if more transactions are needed.</returns>
        private bool IsMoreTransactionNeeded()
        {
            // Prereads are counted among the read requests, so any remaining read keeps a second
            // pass.
            if (ReadRequests.Any())
            {
                return true;
            }

            // With no reads left, a second pass is needed only if some write was not blocked by a
            // failed preread.
            if (AnyPerformableWriteRequests())
            {
                return true;
            }
            return false;
        }

        private bool AnyPerformableWriteRequests()
        {
            foreach (var writeRequest in WriteRequests)
            {
                if (IsPerformableWriteRequest(writeRequest))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsPerformableWriteRequest(ParameterWriteRequest
            writeRequest)
        {
            // A write is performable unless its id has been blocked by a failed preread.
            return !_parametersCanNotBeWritten.Exists(parameterId =>
                        parameterId == writeRequest.ParameterId);
        }

        #endregion Map Transaction Responses

        #endregion BusMappingJobBase overloads
    }
}
