using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LanroLia.Utils.Serialization;

/// <summary>
/// Provides methods to serialize and deserialize objects into or from XML.
/// </summary>
public static class XmlSerializationHelper
{
    private static readonly ConcurrentDictionary<string, XmlSerializer> SerializerCache =
        new ConcurrentDictionary<string, XmlSerializer>();

    private static XmlSerializer GetCachedSerializer(Type type, Type[] supportedTypes)
    {
        string key = type.AssemblyQualifiedName + "|" +
            string.Join("|", (supportedTypes ?? Type.EmptyTypes).Select(t => t?.AssemblyQualifiedName));
        return SerializerCache.GetOrAdd(key, _ => new XmlSerializer(type, supportedTypes));
    }

    ///  <summary>
    ///  Deserializes an object from XML element.
    ///  </summary>
    /// <param name="xElement">Element containing serialized object.</param>
    /// <param name="supportedTypes">Supported types for serialization</param>
    /// <returns>Deserialized object.</returns>
    /// <typeparam name="T">Type of serialized object.</typeparam>
    public static T FromElement<T>(XElement xElement, Type[] supportedTypes)
    {
        if (xElement == null)
        {
            throw new ArgumentNullException("xElement");
        }

        // Creating an XmlSerializer with extra types generates a new assembly that is never unloaded,
        // so the serializer is cached per set of types.
        XmlSerializer serializer = GetCachedSerializer(typeof(T), supportedTypes);
        return (T)serializer.Deserialize(xElement.CreateReader());
    }

    /// <summary>
    /// Deserializes an object from XML element.
    /// </summary>
    /// <param name="xElement">Element containing serialized object.</param>
    /// <returns>Deserialized object.</returns>
    /// <typeparam name="T">Type of serialized object.</typeparam>
    public static T FromElement<T>(XElement xElement)
    {
        if (xElement == null)
        {
            throw new ArgumentNullException("xElement");
        }

        XmlSerializer serializer = new XmlSerializer(typeof(T));
        return (T)serializer.Deserialize(xElement.CreateReader());
    }

    /// <summary>
    /// Serializes an object into XML element.
    /// </summary>
    /// <param name="obj">Object to be serialized.</param>
    /// <returns>Serialized object representing element.</returns>
    /// <typeparam name="T">Type of element to serialize to.</typeparam>
    public static XElement ToElement<T>(object obj, Type[] supportedTypes)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        using var memoryStream = new MemoryStream();
        using TextWriter textWriter = new StreamWriter(memoryStream);
        XmlSerializer serializer = GetCachedSerializer(typeof(T), supportedTypes);
        serializer.Serialize(textWriter, obj);

        // The bytes are decoded as UTF-8, the encoding StreamWriter writes.
        return XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray()));
    }

    /// <summary>
    /// Serializes an object into file.
    /// </summary>
    /// <param name="fileName">The path of file to serialize object into.</param>
    /// <param name="obj">Object to be serialized.</param>
    public static void ToFile(string fileName, object obj, Type[] supportedTypes)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        // FileMode.Create overwrites an existing file. A serialization failure partway through can
        // leave it truncated.
        using var fileStream = new FileStream(fileName, FileMode.Create);
        XmlSerializer serializer = GetCachedSerializer(obj.GetType(), supportedTypes);
        serializer.Serialize(fileStream, obj);
    }

    /// <summary>
    /// Writes the XML without a declaration and without xmlns attributes. Indent and newLine
    /// control the layout.
    /// </summary>
    private static string ToXmlString(object objToSerialize, bool indent, bool newLine)
    {
        if (objToSerialize == null)
        {
            throw new ArgumentNullException("objToSerialize");
        }

        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            CloseOutput = false,
            NamespaceHandling = NamespaceHandling.OmitDuplicates,
            DoNotEscapeUriAttributes = true,
            Encoding = Encoding.Default,
            Indent = indent
        };

        if (!newLine)
        {
            xmlWriterSettings.NewLineHandling = NewLineHandling.None;
        }

        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
        // An empty prefix mapped to an empty namespace stops the xsi and xsd namespace
        // declarations from being written.
        namespaces.Add("", "");

        XmlSerializer s = new XmlSerializer(objToSerialize.GetType());
        using var memoryStream = new MemoryStream();
        // The writer must be closed before ToArray, so the whole document is already in the stream
        // when it is read.
        using (XmlWriter writer = XmlWriter.Create(memoryStream, xmlWriterSettings))
        {
            s.Serialize(writer, objToSerialize, namespaces);
            writer.Flush();
            writer.Close();
        }

        // The output is decoded with Encoding.Default, the same encoding the writer uses.
        return Encoding.Default.GetString(memoryStream.ToArray());
    }

    /// <summary>
    /// Writes the XML on one line with no indentation and no newline handling.
    /// </summary>
    public static string ToCompactXmlString(object objToSerialize)
    {
        return ToXmlString(objToSerialize, false, false);
    }

    /// <summary>
    /// Serializes an object into a formatted XML string.
    /// </summary>
    /// <param name="objToSerialize">Object to serialize.</param>
    /// <returns>String containing XML representation of the object.</returns>
    public static string ToFormattedXmlString(object objToSerialize)
    {
        return ToXmlString(objToSerialize, true, true);
    }

    /// <summary>
    /// Serializes an object into file.
    /// </summary>
    /// <param name="fileName">The path of file to serialize object into.</param>
    /// <param name="obj">Object to be serialized.</param>
    public static void ToFile(string fileName, object obj)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        using var fileStream = new FileStream(fileName, FileMode.Create);
        XmlSerializer serializer = new XmlSerializer(obj.GetType());
        serializer.Serialize(fileStream, obj);
        fileStream.Flush();
        fileStream.Close();
    }

    /// <summary>
    /// Deserializes an object from file.
    /// </summary>
    /// <param name="fileName">Path of file which contains serialized object.</param>
    /// <param name="supportedTypes">Supported types for serialization</param>
    /// <returns>Deserialized object.</returns>
    /// <typeparam name="T">Type of serialized object.</typeparam>
    public static T FromFile<T>(string fileName, Type[] supportedTypes)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        // FileMode.Open throws if the file does not exist.
        using var fileStream = new FileStream(fileName, FileMode.Open);
        XmlSerializer serializer = GetCachedSerializer(typeof(T), supportedTypes);
        return (T)serializer.Deserialize(fileStream);
    }

    /// <summary>
    /// Deserializes an object from file.
    /// </summary>
    /// <param name="fileName">Path of file which contains serialized object.</param>
    /// <returns>Deserialized object.</returns>
    /// <typeparam name="T">Type of serialized object.</typeparam>
    public static T FromFile<T>(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentNullException("fileName");
        }

        using var fileStream = new FileStream(fileName, FileMode.Open);
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        return (T)serializer.Deserialize(fileStream);
    }

    /// <summary>
    /// Takes every type derived from T, as TypesHelper returns them with a null filter.
    /// </summary>
    public static Type[] GetDtoSupportedTypes<T>() where T : class
    {
        return TypesHelper.GetTypesWithBase<T>(null).ToArray();
    }

    /// <summary>
    /// Returns the same result as GetDtoSupportedTypes&lt;T&gt;.
    /// </summary>
    public static Type[] GetTypesSupportedSerialization<T>() where T : class
    {
        return TypesHelper.GetTypesWithBase<T>(null).ToArray();
    }
}
