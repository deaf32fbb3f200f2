/*
 * Platform service contract for getting a DtoBase by id, saving objects, and removing all objects
 * of a type.
 */
using LanroLia.Common.Configuration;
using LanroLia.DTO;

namespace LanroLia.Common.Services;

public interface IObjectStoreService : IPlatformService
{
    T? GetObject<T>(string id) where T : DtoBase;

    void SaveObject(DtoBase obj);

    void SaveObjects<T>(IEnumerable<T> obj, bool removeSameType = true) where T : DtoBase;

    void RemoveAll<T>() where T : DtoBase;
}
