/*
 * Holds the maintenance actions offered for a pool and builds each entry from a PoolState value.
 * Each entry is built the same way as a disk action, with a different enum type. The caller
 * assembles the list and assigns it to Maintenance.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Localization;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
#pragma warning disable SA1600
    [DataContract]
    public class AvailablePoolActions
    {
        /// <summary>
        /// Stays null until a caller assigns a list.
        /// </summary>
        [DataMember(Name = "maintenance")]
        public List<AvailableAction> Maintenance { get; set; }

        /// <summary>
        /// Same build as for disks, keyed by PoolState; groupIndex groups actions in the UI.
        /// </summary>
        public static AvailableAction GetAvailableAction(PoolState action, bool availavle, int groupIndex = 0)
        {
            // For example, passing true and 2 gives an available action placed in group 2.
            return new AvailableAction
            {
                Available = availavle,
                ActionName = action.GetPropertyNameKey(),
                LocalizationKey = TypePropertiesLocalizer.GetLocalizationKey<PoolState>(action.ToString()),
                GroupIndex = groupIndex
            };
        }
    }
#pragma warning restore SA1600
}
