/*
 * Stores volumes through a plugin persistence base keyed by int. It converts between the persisted
 * DtoVolume shape and DtoPersistStorageVolume with an AutoMapper-backed mapper built once in the
 * constructor. Every read and write goes through one lock object, so storage calls on an instance
 * are serialized against each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using PluginPersist.Entities;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Mappers;

namespace LanroLia.Storage.Management.DataProviders
{
    public class VolumePersistProvider : PluginPersistProvider<DtoVolume, int>, IVolumePersistProvider
    {
        private readonly ComponentsModelMapper _storageModelMapper;

        private readonly object _syncObj = new object();

        public VolumePersistProvider(IPersistStorage pluginDataStorage) : base(pluginDataStorage)
        {
            _storageModelMapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new StorageAutoMapperProfile(null, null, null, null, null));
                // Lets null collections on a source object map to null instead of being replaced
                // with empty ones.
                cfg.AllowNullCollections = true;
            }));
        }

        public IEnumerable<DtoPersistStorageVolume> GetVolumes(Expression<Func<DtoVolume, bool>> whereFilter = null)
        {
            lock (_syncObj)
            {
                // The Select is deferred, so each item is converted only when the caller
                // enumerates the returned sequence.
                return GetItems(whereFilter).Select(x => _storageModelMapper.Map<DtoPersistStorageVolume>(x));
            }
        }

        public void AddVolume(DtoPersistStorageVolume volume)
        {
            // Mapping happens before the lock is taken, so the lock covers only the storage call.
            var buff = _storageModelMapper.Map<DtoVolume>(volume);
            lock (_syncObj)
            {
                AddItem(buff);
            }
        }

        public void UpdateVolume(DtoPersistStorageVolume volume)
        {
            var buff = _storageModelMapper.Map<DtoVolume>(volume);
            lock (_syncObj)
            {
                UpdateItem(buff);
            }
        }

        public void RemoveVolume(int volumeId)
        {
            lock (_syncObj)
            {
                RemoveItem(volumeId);
            }
        }
    }
}
