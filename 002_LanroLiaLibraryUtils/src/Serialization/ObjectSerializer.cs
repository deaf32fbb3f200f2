using System;
using System.Linq;
using System.Xml.Linq;

namespace LanroLia.Utils.Serialization;

/// <summary>
/// The serializer class wraps some basic serialization functionalities for different objects
/// </summary>
public class ObjectSerializer<T> where T : class
{
    /// <summary>
    /// Serializes an object into an XML Node
    /// </summary>
    /// <param name="obj">Object to serialize</param>
    public static XElement ToXElement(object obj)
    {
        // The type list from GetDtoSupportedTypes<T> lets XmlSerializer handle subclasses of T
        // found at run time.
        return XmlSerializationHelper.ToElement<T>(obj, XmlSerializationHelper.GetDtoSupportedTypes<T>());
    }

    /// <summary>
    /// Deserializes an object from an XML Node
    /// </summary>
    /// <param name="xElement">XML element that needs to be deserialized</param>
    public static T FromXElement(XElement xElement)
    {
        return XmlSerializationHelper.FromElement<T>(xElement, XmlSerializationHelper.GetDtoSupportedTypes<T>());
    }

    /// <summary>    
    /// Deserializes an object from an XML File
    /// </summary>
    /// <param name="xml">XML File that needs to be deserialized</param>
    public static T FromXml(string xml)
    {
        // The parameter is a file path, not XML text.
        return XmlSerializationHelper.FromFile<T>(xml, XmlSerializationHelper.GetDtoSupportedTypes<T>());
    }

    /// <summary>
    /// Serializes an object into an XML file
    /// </summary>
    /// <param name="fileName">The file to serialize to</param>
    /// <param name="objToSave">The object to serialize</param>
    public static void ToXml(string fileName, object objToSave)
    {
        XmlSerializationHelper.ToFile(fileName, objToSave, XmlSerializationHelper.GetDtoSupportedTypes<T>());
    }
}
