// Stand-in for the DTM framework's SerializedValue (SydaRio.DtmManager.Gui.ViewModel): a value carried in UI messages.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace SydaRio.DtmManager.Gui.ViewModel
{
    /// <summary>A value of any data-contract type, kept as XML with its type name so it crosses the UI message channel.</summary>
    [DataContract]
    public class SerializedValue
    {
        /// <summary>The assembly-qualified name of the value's type, or null for a null value.</summary>
        [DataMember]
        public string TypeName { get; set; }

        /// <summary>The value as XML.</summary>
        [DataMember]
        public string Data { get; set; }

        /// <summary>Creates a serialized value of <paramref name="value"/>.</summary>
        public static SerializedValue From(object value)
        {
            var result = new SerializedValue();
            result.Serialize(value);
            return result;
        }

        /// <summary>Stores <paramref name="value"/>.</summary>
        public void Serialize(object value)
        {
            if (value == null)
            {
                TypeName = null;
                Data = null;
                return;
            }
            Type type = value.GetType();
            var serializer = new DataContractSerializer(type);
            var builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.WriteObject(writer, value);
            }
            TypeName = type.AssemblyQualifiedName;
            Data = builder.ToString();
        }

        /// <summary>Returns the stored value as <typeparamref name="T"/> (numbers and text are converted).</summary>
        public T Deserialize<T>()
        {
            object value = Deserialize();
            if (value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Returns the stored value.</summary>
        public object Deserialize()
        {
            if (TypeName == null || Data == null)
            {
                return null;
            }
            Type type = Type.GetType(TypeName, true);
            var serializer = new DataContractSerializer(type);
            using (var reader = XmlReader.Create(new StringReader(Data)))
            {
                return serializer.ReadObject(reader);
            }
        }
    }
}
