/*
 * One link in a chain of response mappers. It handles ModbusExceptionResponse and passes every
 * other response to the next mapper, or drops it when there is none. For an exception response it
 * finds the request with the same Id and derives the address range that request covered. It then
 * picks the parameter mappings of the matching kind inside that range. Each one the job state
 * accessor allows is given an error message, and its dependent parameters are set to an insecure
 * state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.BusMapping.Exceptions;
using SydaRio.DtmManager.Communication.Modbus.Resources;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.Parameter.ParameterAccess;


namespace SydaRio.DtmManager.Communication.Modbus.TransactionMapping.ExceptionResponseMapping
{
    internal sealed class ModbusExceptionResponseMapper : IModbusTransactionResponseMapper
    {
        private readonly IModbusBusMappingJobStateAccessor _busMappingJobStateAccessor;
        /// <summary>
        /// May be null, marking the end of the chain.
        /// </summary>
        private readonly IModbusTransactionResponseMapper _nextMapper;

        public ModbusExceptionResponseMapper(IModbusBusMappingJobStateAccessor busMappingJobStateAccessor, IModbusTransactionResponseMapper nextMapper)
        {
            // Only the accessor is required; a null nextMapper is accepted.
            if (busMappingJobStateAccessor == null)
            {
                throw new ArgumentNullException("busMappingJobStateAccessor");
            }

            _busMappingJobStateAccessor = busMappingJobStateAccessor;
            _nextMapper = nextMapper;
        }

        public void MapToParameters(TransactionResponse response, IEnumerable<TransactionRequest> requests, IEnumerable<ModbusParameterMappingBase> parameterMappings, IParameterAccess parameterAccess)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            if (requests == null)
            {
                throw new ArgumentNullException("requests");
            }

            if (parameterMappings == null)
            {
                throw new ArgumentNullException("parameterMappings");
            }

            if (parameterAccess == null)
            {
                throw new ArgumentNullException("parameterAccess");
            }

            if (response is ModbusExceptionResponse)
            {
                ModbusExceptionResponse exResponse = response as ModbusExceptionResponse;

                // Throws BusMappingException when no request carries the response's Id; the first
                // match by string equality wins.
                TransactionRequest request = FindCorrespondingRequest(exResponse.Id, requests);
                // The range comes from the matched request, since the exception response carries
                // only the service and code used here.
                ModbusAddressRange addressRange = GetAddressRange(exResponse.ModbusService, request);
                IEnumerable<ModbusParameterMappingBase> pMappings = FindCorrespondingParameterMappings(exResponse.ModbusService, addressRange, parameterMappings);

                foreach (ModbusParameterMappingBase mapping in pMappings)
                {
                    // Parameters the job state rules out are left untouched.
                    if (_busMappingJobStateAccessor.CanBeMapped(mapping.ParameterId))
                    {
                        String errorMessage = FormatErrorMessage(exResponse);
                        mapping.SetErrorInfo(errorMessage, parameterAccess);
                        // Spreads the same error text to parameters that depend on this one.
                        _busMappingJobStateAccessor.SetDependentParametersToInsecureState(mapping.ParameterId, errorMessage);
                    }
                }
            }
            else if (_nextMapper != null)
            {
                _nextMapper.MapToParameters(response, requests, parameterMappings, parameterAccess);
            }
        }

        private TransactionRequest FindCorrespondingRequest(String transactionId, IEnumerable<TransactionRequest> requests)
        {
            foreach (TransactionRequest req in requests)
            {
                if (req.Id == transactionId)
                {
                    return req;
                }
            }

            throw new BusMappingException(String.Format("Can't find corresponding TransactionRequest '{0}'.", transactionId));
        }

        private ModbusAddressRange GetAddressRange(ModbusServiceEnum modbusService, TransactionRequest request)
        {
            // If the request is not of the type the service implies, both stay 0, so only mappings
            // at address 0 are selected.
            UInt16 startAddress = 0;
            UInt16 endAddress = 0;

            if (modbusService == ModbusServiceEnum.ReadCoils)
            {
                ModbusReadCoilsRequest req = request as ModbusReadCoilsRequest;
                if (req != null)
                {
                    startAddress = req.StartAddress;
                    // Inclusive range: start 100 with Quantity 8 covers 100 to 107.
                    endAddress = (UInt16)(startAddress + req.Quantity - 1);
                }
            }

            else if (modbusService == ModbusServiceEnum.ReadDiscreteInputs)
            {
                ModbusReadDiscreteInputsRequest req = request as ModbusReadDiscreteInputsRequest;
                if (req != null)
                {
                    startAddress = req.StartAddress;
                    endAddress = (UInt16)(startAddress + req.Quantity - 1);
                }
            }
            else if (modbusService == ModbusServiceEnum.ReadHoldingRegisters)
            {
                ModbusReadHoldingRegistersRequest req = request as ModbusReadHoldingRegistersRequest;
                if (req != null)
                {
                    startAddress = req.StartAddress;
                    endAddress = (UInt16)(startAddress + req.Quantity - 1);
                }
            }

            else if (modbusService == ModbusServiceEnum.ReadInputRegisters)
            {
                ModbusReadInputRegistersRequest req = request as ModbusReadInputRegistersRequest;
                if (req != null)
                {
                    startAddress = req.StartAddress;
                    endAddress = (UInt16)(startAddress + req.Quantity - 1);
                }
            }

            else if (modbusService == ModbusServiceEnum.WriteSingleCoil)
            {
                ModbusWriteSingleCoilRequest req = request as ModbusWriteSingleCoilRequest;
                if (req != null)
                {
                    // A single write covers exactly one address.
                    startAddress = req.OutputAddress;
                    endAddress = startAddress;
                }
            }
            else if (modbusService == ModbusServiceEnum.WriteSingleRegister)
            {
                ModbusWriteSingleRegisterRequest req = request as ModbusWriteSingleRegisterRequest;
                if (req != null)
                {
                    startAddress = req.OutputAddress;
                    endAddress = startAddress;
                }
            }

            else if (modbusService == ModbusServiceEnum.WriteMultipleCoils)
            {
                ModbusWriteMultipleCoilsRequest req = request as ModbusWriteMultipleCoilsRequest;
                if (req != null)
                {
                    startAddress = req.OutputAddress;
                    // The span is the number of coil values written.
                    endAddress = (UInt16)(startAddress + req.MultipleCoilValues.Count - 1);
                }
            }

            else if (modbusService == ModbusServiceEnum.WriteMultipleRegisters)
            {
                ModbusWriteMultipleRegistersRequest req = request as ModbusWriteMultipleRegistersRequest;
                if (req != null)
                {
                    startAddress = req.OutputAddress;
                    // The span is the number of register values written.
                    endAddress = (UInt16)(startAddress + req.RegisterValues.Length - 1);
                }
            }

            else if (modbusService == ModbusServiceEnum.MaskWriteRegister)
            {
                ModbusMaskWriteRegisterRequest req = request as ModbusMaskWriteRegisterRequest;
                if (req != null)
                {
                    // A mask write touches only its reference register.
                    startAddress = req.ReferenceAddress;
                    endAddress = startAddress;
                }
            }
            else
            {
                // Services not listed here throw BusMappingException.
                throw new BusMappingException(String.Format("Don't support Modbus Service: {0}", modbusService.ToString()));
            }

            return new ModbusAddressRange(startAddress, endAddress);
        }

        /// <summary>
        /// Selects by mapping kind and by the mapping's start address within the inclusive range. A
        /// register mapping starting before the range is not picked, even if it spans into it.
        /// </summary>
        private IEnumerable<ModbusParameterMappingBase> FindCorrespondingParameterMappings(ModbusServiceEnum modbusService, ModbusAddressRange modbusAddressRange, IEnumerable<ModbusParameterMappingBase> parameterMappings)
        {
            List<ModbusParameterMappingBase> pMappings = new List<ModbusParameterMappingBase>();

            foreach (ModbusParameterMappingBase parameterMapping in parameterMappings)
            {
                if (IsTargetParameterMapping(parameterMapping, modbusService))
                {
                    if (parameterMapping.Address >= modbusAddressRange.StartAddress && parameterMapping.Address <= modbusAddressRange.EndAddress)
                    {
                        pMappings.Add(parameterMapping);
                    }
                }
            }

            return pMappings;
        }

        private Boolean IsTargetParameterMapping(ModbusParameterMappingBase parameterMapping, ModbusServiceEnum modbusService)
        {
            // Read, single-write and multiple-write coil services all target coil mappings.
            if (modbusService == ModbusServiceEnum.ReadCoils || modbusService == ModbusServiceEnum.WriteSingleCoil || modbusService == ModbusServiceEnum.WriteMultipleCoils)
            {
                if (parameterMapping is CoilParameterMapping)
                {
                    return true;
                }
                return false;
            }

            else if (modbusService == ModbusServiceEnum.ReadDiscreteInputs)
            {
                if (parameterMapping is DiscreteInputParameterMapping)
                {
                    return true;
                }
                return false;
            }

            else if (modbusService == ModbusServiceEnum.ReadHoldingRegisters || modbusService == ModbusServiceEnum.WriteSingleRegister || modbusService == ModbusServiceEnum.WriteMultipleRegisters || modbusService == ModbusServiceEnum.MaskWriteRegister)
            {
                // The read, write and mask-write register services all target holding-register
                // mappings.
                if (parameterMapping is HoldingRegisterParameterMappingBase)
                {
                    return true;
                }
                return false;
            }

            else if (modbusService == ModbusServiceEnum.ReadInputRegisters)
            {
                if (parameterMapping is InputRegisterParameterMappingBase)
                {
                    return true;
                }

                return false;
            }

            else
            {
                throw new BusMappingException(String.Format("Don't support Modbus Service: {0}", modbusService.ToString()));
            }
        }

        /// <summary>
        /// Builds four lines: a heading, the service, the Modbus exception code and a pointer to
        /// the Modbus specification, with no newline after the last.
        /// </summary>
        private String FormatErrorMessage(ModbusExceptionResponse exceptionResponse)
        {
            StringBuilder errorMessageBuilder = new StringBuilder();
            errorMessageBuilder.AppendLine(TextResources.ModbusServiceError);
            errorMessageBuilder.AppendLine(TextResources.ModbusServiceCode + exceptionResponse.ModbusService);
            errorMessageBuilder.AppendLine(TextResources.ModbusErrorCode + exceptionResponse.ModbusExceptionCode);
            errorMessageBuilder.Append(TextResources.ReferToModbusSpecification);

            return errorMessageBuilder.ToString();
        }
    }
}
