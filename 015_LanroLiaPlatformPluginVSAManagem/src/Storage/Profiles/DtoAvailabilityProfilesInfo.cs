/*
 * Lists pool profiles with their availability; the sequence is null until assigned.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles
{
    public class DtoAvailabilityProfilesInfo : DtoBase
    {
        public IEnumerable<DtoPoolProfileAvailability> AvailableProfiles { get; set; }
    }
}
