/*
 * Persistence of storage volumes. Reads return DtoPersistStorageVolume records but filter over
 * DtoVolume. Writes add or rewrite a whole record, and removal uses the int volume id.
 */
using PluginPersist.Entities;
using LanroLia.Storage.Management.DTO;
using System.Linq.Expressions;


namespace LanroLia.Storage.Management.DataProviders
{
    public interface IVolumePersistProvider
    {
        Task<IEnumerable<DtoPersistStorageVolume>> GetVolumes(Expression<Func<DtoVolume, bool>>? whereFilter = null);
        Task AddVolume(DtoPersistStorageVolume volume);
        Task RewriteVolume(DtoPersistStorageVolume volume);
        Task RemoveVolume(int volumeId);
    }
}
