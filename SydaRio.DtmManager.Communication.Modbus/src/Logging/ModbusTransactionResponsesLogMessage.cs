/*
 * Writes a Modbus transaction-responses log entry as XML. The object is serialized through its
 * data contract and loaded into an XmlDocument. Every TransactionData element then has its request
 * and response raw data rewritten before the document is saved to the caller's stream. Unlike the
 * request log, it registers only two prefixes and uses its own prefix string for the Modbus
 * namespace.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using SydaRio.DtmManager.Communication.Modbus.Logging.Utils;
using SydaRio.DtmManager.Communication.BusMapping.Logging;
namespace SydaRio.DtmManager.Communication.Modbus.Logging {

    [DataContract]
    public class ModbusTransactionResponsesLogMessage : TransactionResponsesLogMessage {
        /// <summary>
        /// Prefix for the Fdt.Communication.Modbus namespace, registered in GetNamespaceManager and
        /// also given to the modifier so their queries agree.
        /// </summary>
        private readonly string _unifiedNamespace;
        
        private readonly XmlDocument _xmlFormOfObj;

        public ModbusTransactionResponsesLogMessage(Guid dtmSystemTag, DateTime timestamp,
            ReadOnlyCollection<TransactionData> transactionDataCollection) :
                base(dtmSystemTag, timestamp, transactionDataCollection) {
            this._unifiedNamespace = "d5p2";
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
        
        private XmlNamespaceManager GetNamespaceManager() {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(this._xmlFormOfObj.NameTable);
            xmlNamespaceManager.AddNamespace(this._unifiedNamespace,
                "http://schemas.datacontract.org/2004/07/Fdt.Communication.Modbus");
            xmlNamespaceManager.AddNamespace("DefaultNamespace",
                "http://schemas.datacontract.org/2004/07/SydaRio.DtmManager.Communication.BusMapping.Logging");
            return xmlNamespaceManager;
        }
        
        private void SetRawDataNodeValueToHexString() {
            XmlNodeList transactionDataNodeList = this._xmlFormOfObj.SelectNodes(
                "//DefaultNamespace:TransactionData", this.GetNamespaceManager());
            
            // An empty match leaves the serialized XML unmodified and it is saved as is.
            if (transactionDataNodeList == null || transactionDataNodeList.Count == 0) {
                return;
            }
            
            int index = 0;
            var modifier = new XmlNodeValueModifier(this._unifiedNamespace);
            
            // Matches the index-th entry of TransactionDataCollection to the index-th
            // TransactionData element, in document order. Inside each element the first child is
            // treated as the request and the second as the response, so their serialized order
            // matters.
            foreach (TransactionData transactionData in this.TransactionDataCollection) {
                XmlNode transactionDataNode = transactionDataNodeList[index];
                modifier.SetXmlNodeValueToProperFormat(transactionData.RequestData,
                    transactionDataNode.ChildNodes[0]);
                modifier.SetXmlNodeValueToProperFormat(transactionData.ResponseData,
                    transactionDataNode.ChildNodes[1]);
                index++;
            }
        }
    }
}
