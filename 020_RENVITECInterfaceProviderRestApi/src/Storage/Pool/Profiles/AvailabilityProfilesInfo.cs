/*
 * Wraps the pool profile availabilities in one object under the availableProfiles key, so the list
 * serializes as a named array inside an object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class AvailabilityProfilesInfo
    {
        [DataMember(Name = "availableProfiles")]
        public IEnumerable<PoolProfileAvailability> AvailableProfiles { get; set; }
        
    }
}
