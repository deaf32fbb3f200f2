/*
 * Holds a command's metadata as named string parameters, each instance getting its own Uid.
 * Instances come only from CreateMetadata, which copies the given key/value pairs. The Try methods
 * then read, add and edit entries by key, and GetDto exports the result as a DtoCommandMetadata.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    public class PlatformPluginCommandMetadata : ICommandMetadata
    {
        public string Uid { get; protected set; }
        /// <summary>
        /// Keyed by metadata key; each value is a DtoNamedParameter built from that key and its
        /// string.
        /// </summary>
        private Dictionary<string, DtoNamedParameter> _metadataCollecton = new Dictionary<string, DtoNamedParameter>();
        public CallerId CallerID { get; protected set; }
        public string CallerName { get; protected set; } = string.Empty;
        public string CallerRole { get; protected set; } = string.Empty;
        public string CallerHost { get; protected set; } = string.Empty;
        public bool ReturnReference { get; protected set; }

        /// <summary>
        /// Private, so CreateMetadata is the only way to build one; each instance gets a fresh GUID
        /// string as its Uid.
        /// </summary>
        private PlatformPluginCommandMetadata()
        {
            Uid = Guid.NewGuid().ToString();
        }

        public static PlatformPluginCommandMetadata CreateMetadata(IReadOnlyDictionary<string, string> metadataCollection, bool returnReference = true)
        {
            // A null metadataCollection makes ToDictionary throw, and an empty one gives an
            // instance with no parameters; the caller fields start empty.
            return new PlatformPluginCommandMetadata()
            {
                _metadataCollecton = metadataCollection.ToDictionary(k => k.Key, v => new DtoNamedParameter(v.Key, v.Value)),
                CallerID = new CallerId(),
                CallerName = string.Empty,
                CallerRole = string.Empty,
                CallerHost = string.Empty,
                ReturnReference = returnReference
            };
        }

        public DtoCommandMetadata GetDto()
        {
            var result = new DtoCommandMetadata()
            {
                Uid = this.Uid,
                MetadataCollection = _metadataCollecton.Values.ToList(),
                CallerId = this.CallerID?.ToString(),
                CallerName = this.CallerName,
            };

            return result;
        }

        /// <summary>
        /// Returns false and keeps the existing value when the key is already present.
        /// </summary>
        public bool TryAddData(string key, string value) => _metadataCollecton.TryAdd(key, new DtoNamedParameter(key, value));
        public bool TryChangeData(string key, string value)
        {
            // A missing or null key throws inside the indexer and is reported as false; an
            // existing entry has its Value replaced in place.
            try
            {
                _metadataCollecton[key].Value = value;
                return true;
            }
            catch (Exception) { return false; }
        }
        public bool TryGetData(string key, out string value)
        {
            if (_metadataCollecton.TryGetValue(key, out var dto))
            {
                value = dto.Value;
                return true;
            }
            else
            {
                value = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Builds a new dictionary on each access, keyed by each parameter's Name, so edits made
        /// through TryChangeData show up.
        /// </summary>
        public IReadOnlyDictionary<string, string> MetadataCollection => _metadataCollecton.Values.ToDictionary(k => k.Name, v => v.Value); 
    }
}
