/*
 * Converts a StorageNode into the DtoStorageNode sent outward. It copies identity, licence and
 * availability, and maps each sync interface to a DtoSyncInterface with the same type and IP.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Storage.Management.Maper
{
    internal static class StorageNodeMapper
    {
        public static DtoStorageNode ConvertToDto(StorageNode node)
        {
            // A null node gives a null DTO.
            if (node == null)
            {
                return null;
            }

            return new DtoStorageNode
            {
                Uid = node.Id,
                Ip = node.Ip,
                NodeName = node.Name,
                License = node.License,
                AvailabilityStatusInfo = node.AvailabilityStatusInfo,
                SyncInterfaces = node.SyncInterfaces.Select(p => new DtoSyncInterface(p.Type, p.Ip)).ToList()
            };
        }
    }
}
