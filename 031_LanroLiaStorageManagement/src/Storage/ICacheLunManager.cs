/*
 * Declares bookkeeping for cached LUN records. It covers querying persisted virtual volumes,
 * wrapping creation and removal actions with a volume name, target and CacheLunType, and tasks for
 * iSCSI HA creation, volume removal and disk edits.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage
{
    internal interface ICacheLunManager
    {
        /// <summary>
        /// whereFilter defaults to null; because it takes an Expression rather than a Func, a LINQ
        /// query provider can translate it.
        /// </summary>
        Task<List<PluginPersist.Entities.DtoVirtualVolume>> GetPersistVolumesAsync(Expression<Func<PluginPersist.Entities.DtoVirtualVolume, bool>> whereFilter = null);

        /// <summary>
        /// This overload takes partner info and returns a plain Task, while the overload without
        /// partners returns the action's T result.
        /// </summary>
        Task AddAsync<T>(string volumeName, string volumeTarget, List<VirtualVolumePartnerInfo> partners, CacheLunType type, Func<Task<T>> action) where T : StorageVirtualVolume;

        Task<T> AddAsync<T>(string volumeName, string volumeTarget, CacheLunType type, Func<Task<T>> action) where T : StorageVirtualVolume;

        /// <summary>
        /// Unlike AddAsync, RemoveAsync puts no constraint on T, so the action's result need not be
        /// a StorageVirtualVolume.
        /// </summary>
        Task<T> RemoveAsync<T>(string volumeName, string volumeTarget, Func<Task<T>> action);

        Task CompleteIscsiHaCreationTaskAsync(CompleteIscsiTaskInfo taskInfo, ICommandContext context);

        Task RegisterIscsiHaCreationTaskAsync(RegisterIscsiTaskInfo taskInfo, ICommandContext context);

        Task RemoveVolumeTaskAsync(StorageVirtualVolume volume, ICommandContext context);

        Task EditVirtualDiskTaskAsync(StorageVirtualVolume volume, ICommandContext context);

        string GetNodeIp(string nodeId);
    }
}
