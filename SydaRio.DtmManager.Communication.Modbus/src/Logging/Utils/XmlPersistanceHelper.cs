/*
 * Saves an XML document to a stream and then writes two CRLF line breaks after it, so documents
 * saved one after another to the same stream are separated by blank lines.
 */
using System.Xml;
using System.IO;

namespace SydaRio.DtmManager.Communication.Modbus.Logging.Utils
{
    public class XmlPersistanceHelper
    {
        private static void AppendTwoBlankLines(Stream stream)
        {
            var settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = true,
                ConformanceLevel = ConformanceLevel.Fragment
            };

            // CloseOutput defaults to false, so disposing this writer flushes the text but leaves
            // the caller's stream open.
            using (XmlWriter xmlTextWriter = XmlWriter.Create(stream, settings))
            {
                xmlTextWriter.WriteString("\r\n\r\n");//double space between the two below sections.
            }
        }

        public static void SaveToStream(XmlDocument xmlFormOfObj, Stream stream)
        {
            xmlFormOfObj.Save(stream);
            XmlPersistanceHelper.AppendTwoBlankLines(stream);
        }
    }
}
