using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanroLia.Common.DTO;
using NLog;

namespace LanroLia.Common.Storage
{
    /// <summary>
    /// DataProvider with JSON as internal serialization.
    /// </summary>
    /// <typeparam name="T">Data type</typeparam>    
    public class DataProviderJson<T> : DataProviderBase<T>
        where T : class
    {
        /// <summary>
        /// Nullable; every use goes through ?. so a missing logger silently drops messages.
        /// </summary>
        protected ILogger _logger;

        private IPersistStorage _persistStorage;

        private JsonConverter[] _jsonConverters;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="persistStorage">Persistent Storage.</param>
        /// <param name="converters">JSON serializer's converters.</param>
        /// <param name="logger">Logger.</param>
        public DataProviderJson(IPersistStorage persistStorage, IEnumerable<JsonConverter> converters = null,
            ILogger logger = null)
        {
            _persistStorage = persistStorage;

            // A null converter list becomes an empty array so the serializer calls never receive
            // null.
            _jsonConverters = converters?.ToArray() ?? Array.Empty<JsonConverter>();

            _logger = logger;
        }

        /// <summary>
        /// Gets an object from the database.
        /// </summary>
        /// <returns>T type object.</returns>
        public override T GetObject()
        {
            // Without a store there is nothing to load or seed, so callers get null rather than a
            // default.
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            // One record per provider, keyed by GetUid(); the stored payload is the JSON text in
            // Data.
            var res = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());
            if (res != null)
            {
                return JsonToObject(res.Data);
            }

            // Nothing stored yet: the default is built, persisted under the same key, then
            // returned, so the next call finds a record.
            var t = GetDefaultObject();
            // With the base default of null, ObjectToJson yields null and the saved container
            // holds null Data, which later reads back as null.
            res = new DtoVSADataContainer(GetUid(), ObjectToJson(t));
            _persistStorage?.SaveObject(res);
            return t;
        }

        /// <summary>
        /// Saves an object to the database.
        /// </summary>
        /// <param name="obj">T type object.</param>
        public override void SetObject(T obj)
        {
            // The whole object is replaced under the key; a serialization failure throws and
            // leaves the stored record untouched.
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(obj)));
        }

        /// <summary>
        /// Removes an object from the database.
        /// </summary>
        /// <param name="obj">T type object.</param>
        public override void RemoveObject(T obj)
        {
            // The key comes from GetUid() alone; obj does not affect which record is removed.
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        /// <summary>
        /// Returns a T type default object.
        /// </summary>
        /// <returns>Default type T object.</returns>
        protected override T GetDefaultObject()
        {
            return null;
        }

        /// <summary>
        /// Serializes an T type object to a JSON string.
        /// </summary>
        /// <param name="obj">T type object.</param>
        /// <returns>A data setving of the T type object in JSON.</returns>
        private string ObjectToJson(T obj)
        {
            try
            {
                // Null maps to null rather than the JSON literal "null", matching JsonToObject's
                // empty check.
                if (obj == null)
                {
                    return null;
                }

                return JsonConvert.SerializeObject(obj, _jsonConverters);
            }
            catch (Exception e)
            {
                _logger?.Error("ObjectToJson method failed. Error message: " + e.Message);
                _logger?.Debug("StackTrace: " + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Deserializes T type Object from JSON string.
        /// </summary>
        /// <param name="data">Serialized JSON string of T type Object.</param>
        /// <returns>T type object.</returns>
        private T JsonToObject(string data)
        {
            // Null or empty data, including what a null object was saved as, reads back as null
            // without calling the deserializer.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            T jsonData;
            try
            {
                jsonData = JsonConvert.DeserializeObject<T>(data, _jsonConverters);
            }
            catch (Exception e)
            {
                _logger?.Error(e.Message ?? "");
                _logger?.Debug("Stack Trace: " + e.StackTrace);
                // Malformed JSON falls back to the default instead of propagating, so callers
                // cannot tell corrupt data from an empty record.
                jsonData = GetDefaultObject();
            }

            return jsonData;
        }
    }
}
