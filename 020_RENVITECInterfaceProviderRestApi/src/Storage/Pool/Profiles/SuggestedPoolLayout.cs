/*
 * A ModelObject that names the pool types a suggested layout permits, its rules, and the disks it
 * may use, serialized as strings under the disks key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class SuggestedPoolLayout:  ModelObject
    {
        /// <summary>
        /// The setter is private, so only this class can assign it.
        /// </summary>
        [DataMember(Name = "allowedPoolTypes")]
        public IEnumerable<PoolType> AllowedPoolTypes { get; private set; }

        [DataMember(Name = "suggestedRules")]
        public IReadOnlyCollection<SuggestedRules> SuggestedRules { get; set; }

        [DataMember(Name = "disks")]
        public IEnumerable<string> AvailableDisks { get; set; }
    }
}
