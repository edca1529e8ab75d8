/*
 * Serializes an object to an indented XML fragment string with DataContractSerializer and no XML
 * declaration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using SydaRio.DtmManager.Utils;

namespace SydaRio.DtmManager.Communication.Modbus.Logging.Utils
{
    public class ObjectSerializer
    {
        public static string SerializeObjToXmlString(object objTobeSerialized)
        {
            var settings = new XmlWriterSettings() 
            { 
                OmitXmlDeclaration = true, 
                Indent = true, 
                ConformanceLevel = ConformanceLevel.Fragment 
            };

            // Known types are gathered from the object itself, and the serializer is built for its
            // runtime type rather than the declared one.
            IEnumerable<Type> types =
                KnownTypesAnalyzer.GetKnownTypes(objTobeSerialized);

            var dataContractSerializer = new DataContractSerializer(objTobeSerialized.GetType(), types);

            StringBuilder sb = new StringBuilder();
            using (XmlWriter xmlTextWriter = XmlWriter.Create(sb, settings))
            {
                // The writer is disposed before the builder is read, so all buffered output
                // reaches it.
                dataContractSerializer.WriteObject(xmlTextWriter, objTobeSerialized);
            }

            return sb.ToString();
        }
    }
}
