/*
 * Declares listing, lookup by id, adding, updating and deleting of DtoStorageAppliance records;
 * Update and Delete take the whole appliance rather than an id.
 */
using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.Storage
{
    public interface IStorageApplianceRepository
    {
        List<DtoStorageAppliance> GetAppliances();
        DtoStorageAppliance GetApplianceById(string Id);
        void Add(DtoStorageAppliance appliance);
        void Update(DtoStorageAppliance appliance);
        void Delete(DtoStorageAppliance appliance);
    }
}
