/*
 * Persistence of DtoVirtualVolume records. Reads take an optional expression filter that defaults
 * to null. Removal works either by volume and target names or by the record itself.
 */
using PluginPersist.Entities;
using System.Linq.Expressions;


namespace LanroLia.Storage.Management.DataProviders;

public interface IVirtualVolumePersistProvider
{
    Task<List<DtoVirtualVolume>> GetVirtualVolumes(Expression<Func<DtoVirtualVolume, bool>>? whereFilter = null);
    Task AddVirtualVolume(DtoVirtualVolume virtualVolume);
    Task UpdateVirtualVolume(DtoVirtualVolume virtualVolume);
    Task RemoveVirtualVolume(string volumeName, string targetName);
    Task RemoveVirtualVolume(DtoVirtualVolume volume);
}
