/*
 * Builds the AutoMapper maps that turn SPDK logical volumes and HA virtual volumes into the
 * storage models, copying fields by name or by an explicit pick. Each lambda captures the
 * appliance, so every mapped StorageVolume and StorageVirtualVolume gets that appliance's Id as
 * NodeId.
 */
using AutoMapper;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.VirtualVolume;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Maps the SPDK target's objects to the storage models of the appliance they belong to.
    /// </summary>
    internal class SpdkStorageMapperProfile : Profile
    {
        /// <summary>
        /// The appliance is captured, not copied: its Id is read each time a map runs, not when the
        /// profile is built.
        /// </summary>
        public SpdkStorageMapperProfile(IStorageAppliance appliance)
        {
            // The volume name becomes the LV name and the pool id takes the place of the volume
            // group name.
            CreateMap<SpdkVolume, LvDetails>()
                .ForMember(d => d.LvName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.VgName, o => o.MapFrom(s => s.PoolId));
            CreateMap<SpdkVolume, StorageVolume>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.VolumeName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.PoolId, o => o.MapFrom(s => s.PoolId))
                .ForMember(d => d.SizeBytes, o => o.MapFrom(s => s.SizeBytes))
                .ForMember(d => d.NodeId, o => o.MapFrom(s => appliance.Id));
            // VolumeNqn fills both Id and IscsiLun, SizeBytes becomes Capacity, and Transport is
            // TCP for every mapped HA volume.
            CreateMap<SpdkHaVirtualVolume, StorageVirtualVolume>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.VolumeNqn))
                .ForMember(d => d.VolumeName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.StorageVolumeName, o => o.MapFrom(s => s.LogicalVolumeName))
                .ForMember(d => d.IscsiLun, o => o.MapFrom(s => s.VolumeNqn))
                .ForMember(d => d.SerialId, o => o.MapFrom(s => s.SerialNumber))
                .ForMember(d => d.Capacity, o => o.MapFrom(s => s.SizeBytes))
                .ForMember(d => d.NodeId, o => o.MapFrom(s => appliance.Id))
                .ForMember(d => d.Transport, o => o.MapFrom(s => TransportType.TCP));
        }
    }
}
