/*
 * Turns a bus-mapping job's pending parameter reads and writes into MPC Modbus transaction
 * requests and maps the device responses back onto the working copy's parameters. Creation is
 * single-shot: the first call builds write requests, then read requests, and clears the need flag,
 * so a second call throws. Writes on the blocked list are skipped, and parameters lacking a
 * mapping are marked insecure and logged. A preread flag switches CanBeMapped and response
 * handling to a mode where writes that depend on a failed read are marked insecure and blocked.
 */
using Fdt;
using Fdt.Communication;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.BusMapping;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using Fdt.Dtm.Network;
using Brasatra.MpcSpecific.Dtm.TransactionCreation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Brasatra.MpcSpecific.Dtm.Mappings
{
    /// <summary>
    /// Mapping task for MODBUS requests
    /// </summary>
    public class MpcModbusBusMappingJob : BusMappingJobBase, IModbusBusMappingJobStateAccessor
    {
        /// <summary>
        /// Property ID read as a bool to tell whether a parameter's value is insecure; it is set to
        /// true when a parameter is marked so.
        /// </summary>
        private const ushort InsecurePropertyId = 6;

        /// <summary>
        /// Property ID that holds the text reason stored alongside the insecure flag, such as
        /// "MissingCorrespondingParameterMapping".
        /// </summary>
        private const ushort InsecureInformationPropertyId = 14;

        /// <summary>
        /// Mapping between parameters and their communication locations
        /// </summary>
        private readonly IEnumerable<ModbusParameterMappingBase> _mappings;

        private readonly INetworkData _networkData;

        /// <summary>
        /// Keys are IDs of parameters to write, and values are the IDs that must be read first.
        /// SetDependentParametersToInsecureState walks this map to find writes that depend on a
        /// failed read.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<string>> _writeAndPrereadMapping;

        /// <summary>
        /// IDs of parameters whose write must not be sent. It is filled when a preread fails and is
        /// checked by CanBeMapped and the performable-write checks.
        /// </summary>
        private readonly List<string> _parametersCanNotBeWritten;

        /// <summary>
        /// Stays 0 until a creation pass succeeds and is then set to 100, with no values in
        /// between.
        /// </summary>
        private int _percentTransactionsCreation;

        /// <summary>
        /// Starts true so that the first CreateTransactionRequests call is allowed.
        /// </summary>
        private bool _needMoreTransactions = true;

        /// <summary>
        /// While set, CanBeMapped accepts only parameters that are not being written, and each
        /// response mapping recomputes whether more transactions are needed.
        /// </summary>
        private bool _processingPrereadRequests;

        private bool _prereadRequestsChecked;

        /// <summary>
        /// Initializes a new instance of the <see cref="MpcModbusBusMappingJob" /> class
        /// </summary>
        internal MpcModbusBusMappingJob(BusMappingJobBasicInitData basicInitData, IEnumerable<ModbusParameterMappingBase> mappings, INetworkData networkData)
            : base(basicInitData)
        {
            if (mappings == null)
            {
                throw new ArgumentNullException("mappings");
            }

            _mappings = mappings;
            _networkData = networkData;
            _writeAndPrereadMapping = new Dictionary<string, IEnumerable<string>>();
            _parametersCanNotBeWritten = new List<string>();
        }

        /// <summary>
        /// Check if a parameter can be mapped
        /// </summary>
        public bool CanBeMapped(string parameterId)
        {
            // In preread mode a parameter with a pending write is refused and every other
            // parameter is accepted, whatever the blocked list holds.
            if (_processingPrereadRequests)
            {
                if (IsParameterToWrite(parameterId))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Outside preread mode only parameters on the blocked write list are refused.
            if (IsParameterCanNotBeWritten(parameterId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When one paramater preread is failed, all the dependent write requests shoud also considered as failed.
        /// This method sets all dependent write request to insecure state.
        /// </summary>
        /// <param name="parameterFailedToRead">Parameter whose preread is failed.</param>
        /// <param name="errorMessage">Error message which to be reported.</param>
        public void SetDependentParametersToInsecureState(string parameterFailedToRead, string errorMessage)
        {
            // Does nothing outside preread mode, or when the failed parameter is itself being
            // written.
            if (!_processingPrereadRequests || IsParameterToWrite(parameterFailedToRead))
            {
                return;
            }

            foreach (KeyValuePair<string, IEnumerable<string>> kvp in _writeAndPrereadMapping)
            {
                // Writes that are already blocked are skipped. For example, if write A lists B as
                // a preread and B fails, A gets the insecure flag with the message and joins the
                // blocked list.
                if (!_parametersCanNotBeWritten.Exists(item => item == kvp.Key))
                {
                    foreach (var item in kvp.Value)
                    {
                        if (item == parameterFailedToRead)
                        {
                            SetParameterToInsecure(kvp.Key, errorMessage);
                            _parametersCanNotBeWritten.Add(kvp.Key);
                        }
                    }
                }
            }
        }

        internal IEnumerable<ModbusParameterMappingBase> Mappings
        {
            get
            {
                return _mappings;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance need more transactions
        /// </summary>
        public override bool NeedMoreTransactions
        {
            get { return _needMoreTransactions; }
        }

        /// <summary>
        /// Gets the percent transactions creation.
        /// </summary>
        /// <value>
        /// The percent transactions creation.
        /// </value>
        public override int PercentTransactionsCreation
        {
            get { return _percentTransactionsCreation; }
        }

        /// <summary>
        /// Generates requests for unmapped parameters
        /// </summary>
        protected override FdtList<TransactionRequest> CreateTransactionRequests()
        {
            try
            {
                if (!_needMoreTransactions)
                {
                    throw new TransactionRequestCreationException("No more transaction requests are needed.");
                }

                var transactionCreator = MpcModbusBusMappingFactory.CreateModbusTransactionCreator(this, _networkData);
                // The flag is cleared before the requests are built, so if building throws, a
                // later call still throws the no-more-requests exception instead of building
                // again.
                _needMoreTransactions = false;
                _processingPrereadRequests = false;
                var transactionRequests = CreateMpcTransactionRequests(transactionCreator);
                _percentTransactionsCreation = 100;

                return transactionRequests;
            }
            catch (BusMappingException busMappingException)
            {
                // Bus-mapping exceptions are logged and rethrown unchanged. Any other exception is
                // logged and wrapped in TransactionRequestCreationException.
                BusMappingLogger.LogError(busMappingException);
                throw;
            }
            catch (Exception exception)
            {
                BusMappingLogger.LogError(exception);

                throw new TransactionRequestCreationException("Failed to create MODBUS TransactionRequests.", exception);
            }
        }

        protected override void MapTransactionResponses(FdtList<TransactionResponse> results, FdtList<TransactionRequest> requests)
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

                // map the returned values to parameters
                var mapper = MpcModbusBusMappingFactory.CreateModbusTransactionMapper(this);

                // Each response is mapped against the full request list and all mappings, and the
                // results are written into the working copy's parameter access.
                foreach (TransactionResponse transactionResponse in results)
                {
                    mapper.MapToParameters(transactionResponse, requests, _mappings, WorkingCopy.ParameterAccess);
                }

                // In preread mode another pass is requested while any read request remains or any
                // write is still performable.
                if (_processingPrereadRequests)
                {
                    _needMoreTransactions = IsMoreTransactionNeeded();
                }
            }
            catch (BusMappingException busMappingException)
            {
                BusMappingLogger.LogError(busMappingException);
                throw;
            }
            catch (Exception exception)
            {
                BusMappingLogger.LogError(exception);

                throw new TransactionResponseMappingException("Failed to analyze MODBUS TransactionResponses.", exception);
            }
        }

        private void PrereadRequestChecked()
        {
            _prereadRequestsChecked = true;
        }

        private ModbusParameterMappingBase GetCorrespondingParameterMapping(string parameterId)
        {
            return _mappings.FirstOrDefault(it => it.ParameterId == parameterId);
        }

        /// <summary>
        /// True only for holding-register mappings narrower than 16 bits: an 8-bit field gives true
        /// and a 16-bit one gives false.
        /// </summary>
        private bool NeedMaskWriteFunction(ModbusParameterMappingBase mapping)
        {
            return (mapping is HoldingRegisterParameterMappingBase) && (mapping.BitLength < 16);
        }

        /// <summary>
        /// Collects other parameters mapped to the same register address that are not being written
        /// themselves and whose insecure flag is set. They are returned as the IDs to read before
        /// parameterToWrite is written.
        /// </summary>
        private IEnumerable<string> GetParametersNeedToReadFirst(ModbusParameterMappingBase parameterToWrite)
        {
            List<string> parametersNeedToReadFirst = new List<string>();

            foreach (var parameterMapping in _mappings)
            {
                if (IsParameterInSameRegister(parameterMapping, parameterToWrite)
                    && !IsParameterToWrite(parameterMapping.ParameterId)
                    && IsInsecureParameter(parameterMapping.ParameterId))
                {
                    parametersNeedToReadFirst.Add(parameterMapping.ParameterId);
                }
            }

            return parametersNeedToReadFirst;
        }

        private bool IsParameterToWrite(string parameterId)
        {
            return WriteRequests.Any(writeRequest => writeRequest.ParameterId == parameterId);
        }

        /// <summary>
        /// Gives false for an unknown parameter, and TryGetValue is passed false as its default.
        /// </summary>
        private bool IsInsecureParameter(string parameterId)
        {
            var parameter = WorkingCopy.ParameterAccess.GetParameter(parameterId);
            if (parameter != null && parameter.TryGetValue<bool>(InsecurePropertyId, false))
            {
                return true;
            }

            return false;
        }

        private bool IsParameterCanNotBeWritten(string parameterId)
        {
            return _parametersCanNotBeWritten.Exists(item => item == parameterId);
        }

        private bool IsParameterInSameRegister(ModbusParameterMappingBase parameterToCheck, ModbusParameterMappingBase comparingParameter)
        {
            // A parameter never counts as sharing a register with itself, so comparing a mapping
            // with itself gives false.
            return (parameterToCheck.Address == comparingParameter.Address && parameterToCheck.ParameterId != comparingParameter.ParameterId);
        }

        /// <summary>
        /// Looks up mappings one by one in ID order. An ID without a mapping is marked insecure,
        /// logged and left out rather than failing the whole pass.
        /// </summary>
        private ReadOnlyCollection<ModbusParameterMappingBase> GetCorrespondingParameterMappings(IEnumerable<string> parameterIds)
        {
            List<ModbusParameterMappingBase> correspondingParameterMaappingList = new List<ModbusParameterMappingBase>();
            foreach (var parameterId in parameterIds)
            {
                ModbusParameterMappingBase correspongdingParameterMapping = GetCorrespondingParameterMapping(parameterId);
                if (correspongdingParameterMapping != null)
                {
                    correspondingParameterMaappingList.Add(correspongdingParameterMapping);
                }
                else
                {
                    SetParameterToInsecure(parameterId, "MissingCorrespondingParameterMapping");
                    this.BusMappingLogger.LogError(string.Format("Missing ParameterMapping of parameter '{0}'.", parameterId));
                }
            }

            return correspondingParameterMaappingList.AsReadOnly();
        }

        /// <summary>
        /// Requests are ordered as holding-register writes, coefficient writes, holding-register
        /// reads, then coefficient reads. Each group is split by the classifier from the mappings
        /// of the pending requests, and an empty write or read list adds nothing.
        /// </summary>
        private FdtList<TransactionRequest> CreateMpcTransactionRequests(IMpcTransactionCreator transactionCreator)
        {
            var requests = new FdtList<TransactionRequest>();
            if (WriteRequests.Count > 0)
            {
                var performableWriteRequests = GetPerformableWriteRequests(WriteRequests);
                MpcModbusParameterMappingClassifier parameterWriteRequestClassifier = new MpcModbusParameterMappingClassifier(GetCorrespondingParameterMappings(performableWriteRequests));
                requests.AddRange(transactionCreator.CreateWriteHoldingRegisterRequest(parameterWriteRequestClassifier.HoldingRegisterParameterMappings, WorkingCopy.ParameterAccess));
                requests.AddRange(transactionCreator.CreateWriteCoefficientsRequests(parameterWriteRequestClassifier.CoefficientsRegisterParameterMappings, WorkingCopy.ParameterAccess));
            }
            if (ReadRequests.Count > 0)
            {
                MpcModbusParameterMappingClassifier parameterReadRequestClassifier = new MpcModbusParameterMappingClassifier(GetCorrespondingParameterMappings(ReadRequests));
                requests.AddRange(transactionCreator.CreateReadHoldingRegistersRequests(parameterReadRequestClassifier.HoldingRegisterParameterMappings));
                requests.AddRange(transactionCreator.CreateReadCoefficientsRequests(parameterReadRequestClassifier.CoefficientsRegisterParameterMappings));
            }

            return requests;
        }

        /// <summary>
        /// Keeps, in their original order, the write requests whose parameter is not on the blocked
        /// list.
        /// </summary>
        private IEnumerable<ParameterRequest> GetPerformableWriteRequests(IEnumerable<ParameterWriteRequest> writeRequests)
        {
            List<ParameterRequest> performableWriteRequests = new List<ParameterRequest>();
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
        /// Does the same lookup as the ID-based overload, but over request objects, and returns a
        /// plain list.
        /// </summary>
        private IEnumerable<ModbusParameterMappingBase> GetCorrespondingParameterMappings(IEnumerable<ParameterRequest> parameterRequests)
        {
            List<ModbusParameterMappingBase> correspondingParameterMappings = new List<ModbusParameterMappingBase>();
            foreach (ParameterRequest parameterRequest in parameterRequests)
            {
                ModbusParameterMappingBase parameterMapping = _mappings.FirstOrDefault(it => it.ParameterId == parameterRequest.ParameterId);
                if (parameterMapping != null)
                {
                    correspondingParameterMappings.Add(parameterMapping);
                }
                else
                {
                    SetParameterToInsecure(parameterRequest.ParameterId, "MissingCorrespondingParameterMapping");
                    this.BusMappingLogger.LogError(string.Format("Missing ParameterMapping of parameter '{0}'.", parameterRequest.ParameterId));
                }
            }

            return correspondingParameterMappings;
        }

        /// <summary>
        /// Only properties the parameter already has are set, so an unknown ID, or a parameter
        /// lacking either property, is left partly or wholly unchanged without error.
        /// </summary>
        private void SetParameterToInsecure(string parameterId, string errorInfo)
        {
            var parameterToCheck = WorkingCopy.ParameterAccess.GetParameter(parameterId);
            if (parameterToCheck != null)
            {
                if (parameterToCheck.HasProperty(InsecurePropertyId))
                {
                    parameterToCheck.SetProperty<bool>(InsecurePropertyId, true);
                }
                if (parameterToCheck.HasProperty(InsecureInformationPropertyId))
                {
                    parameterToCheck.SetProperty<string>(InsecureInformationPropertyId, errorInfo);
                }
            }
        }

        /// <summary>
        /// More transactions are needed while any read request remains or any write request is not
        /// blocked.
        /// </summary>
        private bool IsMoreTransactionNeeded()
        {
            if (ReadRequests.Any())
            {
                return true;
            }
            else if (AnyPerformableWriteRequests())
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

        private bool IsPerformableWriteRequest(ParameterWriteRequest writeRequest)
        {
            return !_parametersCanNotBeWritten.Exists(parameterId => parameterId == writeRequest.ParameterId);
        }
    }
}
