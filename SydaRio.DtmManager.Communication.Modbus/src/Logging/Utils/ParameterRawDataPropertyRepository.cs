using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fdt.Communication.Modbus;
namespace SydaRio.DtmManager.Communication.Modbus.Logging.Utils {

    /// <summary>
    /// This static class is used to provide the needed property info of raw data of log objects.
    /// </summary>
    public static class ParameterRawDataPropertyRepository {
        /// <summary>
        /// Keyed by the simple type name (Type.Name), not the full name, so lookups must pass the
        /// same short name.
        /// </summary>
        private static Dictionary<string, List<PropertyInfo>> typeToPropertiesDictionary;

        /// <summary>
        /// Built once per AppDomain before first use, so TryGetPropertyInfos never sees a null
        /// dictionary.
        /// </summary>
        static ParameterRawDataPropertyRepository() {
            ParameterRawDataPropertyRepository.InitializeTypeToPropertiesDictionary();
        }

        /// <summary>
        /// Try to get the properties of specific MODBUS Transaction type by its transaction type name.
        /// </summary>
        /// <param name="transactionType">Indicate the specific type name of the request or response.</param>
        /// <param name="propertInfoCollection">Contains the property information.</param>
        /// <returns>Whether find the properties successfully.</returns>
        public static bool TryGetPropertyInfos(string transactionType, out List<PropertyInfo> propertInfoCollection) {
            // Unknown transaction types return false with a null list, which callers take as no
            // raw data to convert.
            if (ParameterRawDataPropertyRepository.typeToPropertiesDictionary.ContainsKey(transactionType)) {
                propertInfoCollection = ParameterRawDataPropertyRepository.typeToPropertiesDictionary[transactionType];
                return true;
            }
            
            propertInfoCollection = null;
            return false;
        }
        
        /// <summary>
        /// Preparing the dictionary of properties who needs be dealing with.
        /// </summary>
        public static void InitializeTypeToPropertiesDictionary() {
            // Only these request/response types carry raw data to convert; any other type is
            // absent from the dictionary.
            var modbusTransactionTypes = new List<Type>
                {
                    typeof(ModbusReadHoldingRegistersResponse),
                    typeof(ModbusReadCoilsResponse),
                    typeof(ModbusReadDiscreteInputsResponse),
                    typeof(ModbusReadInputRegistersResponse),
                    typeof(ModbusWriteMultipleRegistersRequest),
                    typeof(ModbusMaskWriteRegisterRequest),
                    typeof(ModbusWriteMultipleCoilsRequest),
                    typeof(ModbusWriteSingleRegisterRequest)
                };
            // Property names looked for on each type; a type gets only those it actually has,
            // possibly none, giving an empty list rather than a missing key.
            var propertiesNameList = new List<string>
                {
                    "RegisterValues",
                    "AndMask",
                    "OrMask",
                    "MultipleCoilValues",
                    "DiscreteInputsStatus",
                    "SingleRegister"
                };
            
            // Replaces the whole dictionary, so calling this again rebuilds it instead of hitting
            // duplicate-key errors from Add.
            ParameterRawDataPropertyRepository.typeToPropertiesDictionary = new Dictionary<string, List<PropertyInfo>>();
            
            foreach (Type modbusTransactionType in modbusTransactionTypes) {
                ParameterRawDataPropertyRepository.typeToPropertiesDictionary.Add(modbusTransactionType.Name,
                    new List<PropertyInfo>());
                // GetProperties returns public properties only, so non-public members with these
                // names are ignored.
                PropertyInfo[] propertyInfos = modbusTransactionType.GetProperties();
                
                foreach (PropertyInfo propertyInfo in propertyInfos.Where(propertyInfo =>
                    propertiesNameList.Contains(propertyInfo.Name))) {
                        ParameterRawDataPropertyRepository.typeToPropertiesDictionary[modbusTransactionType.Name].Add(
                            propertyInfo);
                }
            }
        }
    }
}
