/*
 * Declares retrieval of recommended storage creation parameters and configuration of a hardened
 * repository profile for a storage pool.
 */
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration
{
    interface IHardenedRepositoryStorageProfileConfigurator
    {
        StorageCreationParameters GetRecomendedCreationConfig();
        DtoOperationResult ConfigureHardenedRepositoryStorageProfile(StoragePoolInfo storagePoolInfo);
    }
}
