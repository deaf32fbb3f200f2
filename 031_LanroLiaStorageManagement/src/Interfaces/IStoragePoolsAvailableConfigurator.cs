/*
 * Internal contract that lists the available pool configurations and computes raw capacity from
 * pool parameters.
 */
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Interfaces
{
    interface IStoragePoolsAvailableConfigurator
    {
        StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations();
        /// <summary>
        /// Raw capacity comes back as a long; S, N and number_of_groups are passed through as
        /// given.
        /// </summary>
        long CalculateRawCapacity(PoolType poolType, long S, int N, int number_of_groups);
    }
}
