/*
 * Stores storage-library appliance DTOs by mapping them to and from the platform appliance entity
 * kept in persistent storage. Reads load platform entities and map each one to the library type.
 * Writes map the other way before saving or updating, and Delete removes by Uid alone.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.Storage;
using DtoAppliance = LanroLia.Storage.Management.DTO.DtoStorageAppliance;
using PlatformDtoAppliance = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoAppliance;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement
{
    public class StorageLibApplianceRepository: IStorageApplianceRepository
    {
        private readonly ComponentsModelMapper _mapper;
        private readonly IPersistStorage _storage;

        public StorageLibApplianceRepository(IPersistStorage storage, ComponentsModelMapper mapper)
        {
            _mapper = mapper;
            _storage = storage;
        }
        public List<DtoAppliance> GetAppliances()
        {
            var platformAppliances = _storage.LoadObjects<PlatformDtoAppliance>();
            return platformAppliances.Select(x => _mapper.Map<DtoAppliance>(x)).ToList();
        }

        public DtoAppliance GetApplianceById(string Id)
        {
            // Matches on the exact Uid. When nothing matches, null is returned without mapping, so
            // callers must check for null.
            var platformAppliance =
                _storage.LoadObjects<PlatformDtoAppliance>(x => x.Uid.Equals(Id)).FirstOrDefault();
            if (platformAppliance == null)
                return null;

            return _mapper.Map<DtoAppliance>(platformAppliance);
        }

        public void Add(DtoAppliance appliance)
        {
            var platformAppliance = _mapper.Map<PlatformDtoAppliance>(appliance);

            _storage.SaveObject(platformAppliance);
        }

        public void Update(DtoAppliance appliance)
        {
            var platformAppliance = _mapper.Map<PlatformDtoAppliance>(appliance);

            _storage.UpdateObject(platformAppliance);
        }

        /// <summary>
        /// Only Uid is used, so the other fields of the passed appliance need not be current.
        /// </summary>
        public void Delete(DtoAppliance appliance)
        {
            _storage.RemoveObject<PlatformDtoAppliance>(appliance.Uid);
        }
    }
}
