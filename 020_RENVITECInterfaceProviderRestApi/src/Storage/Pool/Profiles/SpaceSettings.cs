/*
 * Space options for a pool profile: an efficiency label, a usable capacity coefficient, and a
 * reservation percentage with its lower and upper bounds plus a flag for whether reservation can
 * be set.
 */
using System.Runtime.Serialization;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Utils.Extensions;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles
{
    [DataContract]
    public class SpaceSettings
    {
        [DataMember(Name = "space_efficiency")]
        public string SpaceEfficiency { get; set; }

        [DataMember(Name = "usableCapacityCoefficient")]
        public double UsableCapacityCoefficient { get; set; }

        [DataMember(Name = "space_reservation_opt_available")]
        public bool SpaceReservationOptAvailable { get; set; }

        /// <summary>
        /// These are plain ints; the min and max below carry the range, but this class does not
        /// enforce it.
        /// </summary>
        [DataMember(Name = "space_reservation_percent")]
        public int SpaceReservationPercent { get; set; }

        [DataMember(Name = "space_reservation_percent_min")]
        public int SpaceReservationPercentMin { get; set; }

        [DataMember(Name = "space_reservation_percent_max")]
        public int SpaceReservationPercentMax { get; set; }
    }
}
