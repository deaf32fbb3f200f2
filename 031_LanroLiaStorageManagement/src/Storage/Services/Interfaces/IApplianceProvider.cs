/*
 * Exposes every storage appliance in a read-only dictionary keyed by string, plus the local
 * appliance.
 */
using LanroLia.Storage.Management.Interfaces;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage.Services.Interfaces
{
    public interface IApplianceProvider
    {
        IReadOnlyDictionary<string, IStorageAppliance> StorageAppliances { get; }
        IStorageAppliance LocalStorageAppliance { get; }
    }
}
