/*
 * Persists one untyped object as JSON inside a DtoVSADataContainer stored under a fixed uid in the
 * platform's persistent storage. GetObject loads and deserializes it. On the first read it stores
 * the default (null) so later reads find a container. Every operation depends on the storage
 * resolved at construction; when it is absent, reads return null and writes do nothing.
 */
using System;

using NLog;

using LanroLia.Common.DTO;
using LanroLia.Common.Services;
using LanroLia.Common.Storage;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;

public class ExternalDataProvider : DataProviderBase<object>
{
    /// <summary>
    /// Fixed container uid, so every instance reads and writes the same stored record.
    /// </summary>
    private const string ExternalDataContainerGuid = "38ff49b4-1b4b-4af3-94b6-f2896b007c20";

    private IPersistStorage _persistStorage;

    private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    public ExternalDataProvider()
    {
        // Storage is resolved once. It stays null when no IPersistService is registered.
        _persistStorage = VSAManagmentRestProvider.Platform.Services.GetService<IPersistService>()?.Storage;
    }

    public override object GetObject()
    {
        if (_persistStorage == null)
        {
            _logger?.Warn("The persistent storage wasn't found.");
            return null;
        }

        var dtoContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());
        if (dtoContainer != null)
        {
            return JsonToObject(dtoContainer.Data);
        }
                
        // First read: the default is null, ObjectToJson turns it into null data, and a container
        // with null Data is saved. Later reads find that container, and JsonToObject returns null
        // for the empty data.
        var result = GetDefaultObject();

        dtoContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(result));
        _persistStorage?.SaveObject(dtoContainer);

        return result;
    }

    public override void SetObject(object setings)
    {
        _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(setings)));
    }

    public override void RemoveObject(object obj)
    {
        _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
    }

    protected override string GetUid()
    {
        return ExternalDataContainerGuid;
    }

    protected override object GetDefaultObject()
    {
        return null;
    }

    /// <summary>
    /// Serialization errors are logged and rethrown, so a failed save reaches the caller. A null
    /// object is stored as null data instead of being serialized.
    /// </summary>
    private string ObjectToJson(object data)
    {
        try
        {
            return data == null ? null : JsonSerializationHelper.ToJsonNew(data);
        }
        catch (Exception ex)
        {
            _logger.Error("ObjectToJson method failed. Error message: " + ex.Message);
            _logger.Debug("StackTrace: " + ex.StackTrace);
            throw;
        }
    }

    /// <summary>
    /// Empty data, or data that can't be parsed, yields the default null instead of an exception.
    /// Parse errors are logged with their stack trace at debug level.
    /// </summary>
    private object JsonToObject(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }

        try
        {
            var obj = JsonSerializationHelper.FromJsonNew<object>(data);

            return obj;
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message ?? "");
            _logger.Debug("Stack Trace: " + ex.StackTrace);
            return GetDefaultObject();
        }
    }
}
