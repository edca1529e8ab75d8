using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace SydaRio.DtmManager.Communication.Modbus.Logging.Utils
{
    /// <summary>
    /// Rewrites the values of logged XML nodes as hex or binary text; node names are matched as
    /// prefix:PropertyName.
    /// </summary>
    public class XmlNodeValueModifier
    {
        readonly string _prefixOfNode;

        public XmlNodeValueModifier(string prefixOfNode)
        {
            _prefixOfNode = prefixOfNode;
        }

        /// <summary>
        /// Returns the last matching child, or null if none matches.
        /// </summary>
        static XmlNode GetPropertyNode(XmlNodeList targetDataChildNodes, string propertyNameInNode)
        {
            XmlNode targetPropertyNode = null;
            foreach (object child in targetDataChildNodes)
            {
                var targetChildNode = child as XmlNode;
                if (targetChildNode != null)
                {
                    // Targeting the property need to be display formatted
                    if ((targetChildNode.Name == propertyNameInNode))
                    {
                        targetPropertyNode = targetChildNode;
                    }
                }
            }

            return targetPropertyNode;
        }

        /// <summary>
        /// Changes the word value to hex or birary on target ModbusData's title. The data will be readable format and nice.
        /// </summary>
        /// <param name="targetDataItem">
        /// The target data item.
        /// </param>
        public void SetXmlNodeValueToProperFormat(object targetDataItem, XmlNode targetDataNode)
        {
            // targetDataItem is dereferenced below, so it must not be null when a node is given.
            if (targetDataNode == null)
            {
                return;
            }

            // For ModbusData according to the schema, its theProperties are Address, Word
            Type targetDataType = targetDataItem.GetType();
            List<PropertyInfo> propertiesConfigured;
            // Only types registered in the repository are reformatted; others keep the
            // serializer's output.
            bool isListGot = ParameterRawDataPropertyRepository.TryGetPropertyInfos(targetDataType.Name, out propertiesConfigured);
            if (!isListGot)
            {
                return;
            }

            //Go through the field data, and hex-orized all words and bit array
            foreach (PropertyInfo prop in propertiesConfigured)
            {
                string propertyNameInNode = this._prefixOfNode + ":" + prop.Name;
                XmlNode targetPropertyNode = GetPropertyNode(targetDataNode.ChildNodes, propertyNameInNode);

                object propertyValue = prop.GetValue(targetDataItem, null);
                if ((propertyValue == null) || (targetPropertyNode == null))
                {
                    continue;
                }

                Type propertyType = prop.PropertyType;
                if ((propertyType == typeof(ushort)) || (propertyType == typeof(ushort[])))
                {
                    // Only the ushort and ushort[] type values are need to be hex string
                    targetPropertyNode.InnerText = DataFormatConverter.ConvertValueToHexString(propertyValue);
                }
                else if (propertyType == typeof(BitArray))
                {
                    // Only the BitArray type values are need to be birary string
                    targetPropertyNode.InnerText = DataFormatConverter.ConvertValueToBitArrayString(propertyValue);
                }
             }
        }
    }
}
