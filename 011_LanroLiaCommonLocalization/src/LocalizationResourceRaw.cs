/*
 * XML-serializable form of one language's strings: the language plus key/value pairs. Each pair is
 * written as a Key element with the key in its ID attribute and the value as element text.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace LanroLia.Common.Localization
{
    [Serializable]
    [XmlRoot(ElementName = "LocalizationResource")]
    public class LocalizationResourceRaw
    {
        public LanguageUID Language;
        public SerializebleKeyValuePair<string, string>[] LocalizationData;

        public LocalizationResourceRaw()
        {
        }

        /// <summary>
        /// Copies the language and every item of an existing resource.
        /// </summary>
        public LocalizationResourceRaw(ILocalizedResources localizedRes)
        {
            Language = localizedRes.Language;
            LocalizationData = localizedRes.LocalizedItems.Select(
                p => new SerializebleKeyValuePair<string, string>() { Key = p.Key, Value = p.Value}).ToArray();
        }
    }

    [Serializable]
    [XmlType(TypeName = "Key")]
    public struct SerializebleKeyValuePair<K, V>
    {
        [XmlAttribute("ID")]
        public K Key { get; set; }
        [XmlText]
        public V Value { get; set; }
    }
}
