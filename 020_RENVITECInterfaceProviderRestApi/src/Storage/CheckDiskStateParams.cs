/*
 * Defines request bodies for a disk state check: the current form takes a required list of disk
 * identities, and the obsolete form takes one disk name.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    [Serializable]
    public class CheckDiskStateParams
    {
        /// <summary>
        /// IsRequired marks "disks" as a member that the serialized input must contain.
        /// </summary>
        [DataMember(Name = "disks", IsRequired = true)]
        public IEnumerable<DiskIdentity> Disks { get; set; }
    }

    [DataContract]
    [Serializable]
    [Obsolete]
    public class CheckDiskStateParamsObsolete
    {
        [DataMember(Name = "diskName")]
        public string DiskName { get; set; }
    }
}
