/*
 * Writes a Modbus transaction-request log entry as XML. The object is serialized through its data
 * contract, loaded into a reusable XmlDocument, has its raw-data nodes rewritten by an
 * XmlNodeValueModifier, and is then saved to the caller's stream. GetNamespaceManager supplies the
 * prefixes that both the XPath query and the modifier depend on, and the rewrite only works after
 * LoadXml has filled the document.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using SydaRio.DtmManager.Communication.Modbus.Logging.Utils;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
namespace SydaRio.DtmManager.Communication.Modbus.Logging {

    [DataContract]
    class ModbusTransactionRequestLogMessage : TransactionRequestsLogMessage {
        /// <summary>
        /// Prefix under which the Fdt.Communication.Modbus contract namespace is registered. The
        /// same string is handed to the modifier, so both resolve the same namespace.
        /// </summary>
        private readonly string _unifiedNamespace;
        
        /// <summary>
        /// Holds the serialized form between the steps of Log. Each LoadXml call replaces its
        /// previous content.
        /// </summary>
        private readonly XmlDocument _xmlFormOfObj;

        public ModbusTransactionRequestLogMessage(Guid dtmSystemTag, DateTime timestamp,
            ReadOnlyCollection<TransactionRequest> transactionRequests) :
                base(dtmSystemTag, timestamp, transactionRequests) {
            this._unifiedNamespace = "d4p1";
            this._xmlFormOfObj = new XmlDocument();
        }
        
        public override void Log(Stream stream) {
            string xmlString = ObjectSerializer.SerializeObjToXmlString(this);
            
            this._xmlFormOfObj.LoadXml(xmlString);
            
            // In the original log message the raw data will be byte array, need to
            // convert it to hex inside the log nodes.
            this.SetRawDataNodeValueToHexString();
            
            XmlPersistanceHelper.SaveToStream(this._xmlFormOfObj, stream);
        }
        
        /// <summary>
        /// Built on the document's NameTable each time it is called. It maps three prefixes to the
        /// contract namespaces of Fdt.Communication.Modbus, the bus-mapping logging classes and
        /// Fdt.Communication.
        /// </summary>
        private XmlNamespaceManager GetNamespaceManager() {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(this._xmlFormOfObj.NameTable);
            xmlNamespaceManager.AddNamespace(this._unifiedNamespace,
                "http://schemas.datacontract.org/2004/07/Fdt.Communication.Modbus");
            xmlNamespaceManager.AddNamespace("DefaultNamespace",
                "http://schemas.datacontract.org/2004/07/SydaRio.DtmManager.Communication.BusMapping.Logging");
            xmlNamespaceManager.AddNamespace("d3p1", "http://schemas.datacontract.org/2004/07/Fdt.Communication");
            return xmlNamespaceManager;
        }
        
        private void SetRawDataNodeValueToHexString() {
            XmlNode transactionRequestsNode = this._xmlFormOfObj.SelectSingleNode(
                "//DefaultNamespace:TransactionRequests", this.GetNamespaceManager());
            
            // Without a TransactionRequests element the serialized XML is saved unchanged.
            if (transactionRequestsNode == null) {
                return;
            }
            
            int index = 0;
            var modifier = new XmlNodeValueModifier(this._unifiedNamespace);
            
            // Pairs requests with nodes by position: the index-th request is matched to the
            // index-th child of the first child of TransactionRequests. The serialized order must
            // therefore follow the collection order.
            foreach (TransactionRequest transactionRequest in this.TransactionRequests) {
                XmlNode transactionRequestNode = transactionRequestsNode.ChildNodes[0];
                XmlNode specificRequest = transactionRequestNode.ChildNodes[index];
                modifier.SetXmlNodeValueToProperFormat(transactionRequest, specificRequest);
                index++;
            }
        }
    }
}
