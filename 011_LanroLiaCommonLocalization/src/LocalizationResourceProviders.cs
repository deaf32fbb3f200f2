/*
 * Three loaders for localization files at a given path. One converts an HTML table document
 * through Html2XmlConverter, one reads a flat JSON object of strings, and one reads or writes the
 * XML form of LocalizationResourceRaw. Each logs at debug level before loading and logs rather
 * than throws when reading fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Common.Log.Extensions;
using LanroLia.Common.Localization.Converters;

namespace LanroLia.Common.Localization
{
    public class LocalizationHtmlResourceProvider : ILocalizationResourceProvider
    {
        public LocalizationResourceRaw LoadLocalizationResource(string resourcePath)
        {
            string fileName = resourcePath;
            _logger.WithContext().Bind(fileName).Debug("Loading localization file");
            LocalizationResourceRaw res = null;

            // A missing file gives null instead of an exception, as does any failure during the
            // conversion below.
            if (!File.Exists(fileName))
            {
                _logger.WithContext()
                    .Bind(fileName)
                    .Debug("Failed to load localization file", "File does not exist");
                return null;
            }

            try
            {
                // A new converter is built for each load.
                var parser = new Html2XmlConverter();
                using (var stream = File.OpenRead(resourcePath))
                {
                    res = parser.Convert(stream);
                }
            }
            catch (System.Exception exc)
            {
                // Any conversion error, such as an unsupported tag or an unmapped font, is logged
                // and leaves res null.
                _logger.ErrorException(exc).StackTrace(exc);
            }

            return res;
        }

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    }

    public class LocalizationJsonResourceProvider
    {
        public Dictionary<string, string> LoadLocalizationResource(string resourcePath)
        {
            string fileName = resourcePath;
            _logger.WithContext().Bind(fileName).Debug("Loading localization file");

            // Unlike the other loaders, this one returns an empty dictionary rather than null when
            // the file is missing or cannot be parsed.
            Dictionary<string, string> res = new Dictionary<string, string>();

            if (!File.Exists(fileName))
            {
                _logger.WithContext()
                    .Bind(fileName)
                    .Debug("Failed to load localization file");
                return res;
            }

            try
            {
                res = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fileName));
                return res;
            }
            catch (System.Exception exc)
            {
                _logger.ErrorException(exc).StackTrace(exc);
            }

            return res;
        }

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    }

    public class LocalizationXmlResourceProvider : ILocalizationResourceProvider
    {
        public LocalizationResourceRaw LoadLocalizationResource(string resourcePath)
        {
            string fileName = resourcePath;
            _logger.WithContext().Bind(fileName).Debug("Loading localization file");
            LocalizationResourceRaw res = null;

            if (!File.Exists(fileName))
            {
                _logger.WithContext()
                    .Bind(fileName)
                    .Debug("Failed to load localization file");
                return null;
            }

            try
            {
                // Expects the root element LocalizationResource, as declared on
                // LocalizationResourceRaw.
                var serializer = new XmlSerializer(typeof(LocalizationResourceRaw));
                using (TextReader reader = new StreamReader(resourcePath))
                {
                    res = (LocalizationResourceRaw)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (System.Exception exc)
            {
                _logger.ErrorException(exc).StackTrace(exc);
            }

            return res;
        }

        /// <summary>
        /// Copies the resource into LocalizationResourceRaw and writes it to resourcePath,
        /// replacing any existing file. A missing folder makes the write fail, and that failure is
        /// only logged.
        /// </summary>
        internal void SaveLocalizationResource(LocalizedStringResource resource, string resourcePath)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(LocalizationResourceRaw));
                using (TextWriter writer = new StreamWriter(resourcePath))
                {
                    serializer.Serialize(writer, new LocalizationResourceRaw(resource));
                    writer.Close();
                }
            }
            catch (System.Exception exc)
            {
                _logger.ErrorException(exc).StackTrace(exc);
            }
        }

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

    }
}
