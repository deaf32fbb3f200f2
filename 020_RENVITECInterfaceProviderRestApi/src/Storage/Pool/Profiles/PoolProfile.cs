/*
 * A ModelObject that pairs an optional pool id and target device info with the pool layouts a
 * profile allows. PoolId and targetDevicesInfo are marked not required, so input without them
 * still deserializes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class PoolProfile: ModelObject
    {
        [DataMember(Name = "poolId", IsRequired = false)]
        public string PoolId { get; set; }

        [DataMember(Name = "targetDevicesInfo", IsRequired = false)]
        public TargetDevicesInfo TargetDevicesInfo { get; set; }

        [DataMember(Name = "availablePoolLayouts")]
        public IReadOnlyCollection<AvailablePoolLayout> AvailablePoolLayouts { get; set; }
    }
}
