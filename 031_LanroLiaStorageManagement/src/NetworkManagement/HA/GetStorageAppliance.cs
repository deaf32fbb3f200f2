/*
 * Delegate that resolves an appliance id to its IStorageAppliance.
 */
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    public delegate IStorageAppliance GetStorageAppliance(string applianceId);
}
