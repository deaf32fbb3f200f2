/*
 * Persists one object of type T as JSON text wrapped in a DtoVSADataContainer, stored under the
 * identifier a subclass returns from GetUid. Reads deserialize the stored text. A missing record
 * is created from GetDefaultObject on the first read, so later reads find it. Optional JSON
 * converters apply when writing and reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Common.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.Events.DataProvider
{
    internal class DataProviderJson<T> : DataProviderBase<T> where T : class
    {
        private IPersistStorage _persistStorage;

        protected ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private JsonConverter[] _jsonConverters;

        public DataProviderJson(IPersistStorage persistStorage, IEnumerable<JsonConverter> converters = null)
        {
            _persistStorage = persistStorage;
            // With no converters given, an empty array is passed to the serializer.
            _jsonConverters = converters?.ToArray() ?? new JsonConverter[0];
        }

        public override T GetObject()
        {
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            var dto = _persistStorage?.LoadObject<DtoVSADataContainer>(GetUid());
            if (dto != null)
                return JsonToObject(dto.Data);

            // No record yet: the default is saved so the record exists from now on. Here the
            // default is null, so the container holds null data and later reads return null.
            var obj = GetDefaultObject();
            dto = new DtoVSADataContainer(GetUid(), ObjectToJson(obj));
            _persistStorage?.SaveObject(dto);
            return obj;
        }

        public override void SetObject(T obj)
        {
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(obj)));
        }

        /// <summary>
        /// The argument is ignored; the one record under this provider's identifier is removed.
        /// </summary>
        public override void RemoveObject(T obj)
        {
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        protected override T GetDefaultObject()
        {
            return null;
        }

        private string ObjectToJson(T obj)
        {
            try
            {
                if (obj == null)
                    return null;
                return JsonConvert.SerializeObject(obj, _jsonConverters);
            }
            catch (Exception ex)
            {
                _logger.Error("ObjectToJson method failed. Error message: " + ex.Message);
                _logger.Debug("StackTrace: " + ex.StackTrace);
                // A serialization failure throws, so the stored record stays untouched.
                throw;
            }
        }

        private T JsonToObject(string data)
        {
            // Null or empty text, which is what a null object is saved as, becomes null without
            // calling the serializer.
            if(String.IsNullOrEmpty(data))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(data, _jsonConverters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message ?? "");
                _logger.Debug("Stack Trace: " + ex.StackTrace);
                // Unreadable JSON is logged and replaced by the default instead of propagating.
                return GetDefaultObject();
            }
        }
    }
}
