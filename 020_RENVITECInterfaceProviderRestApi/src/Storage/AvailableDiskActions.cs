/*
 * Holds the maintenance actions offered for a disk and builds each entry from a DiskState value.
 * ActionName comes from NamesManager.GetPropertyNameKey, which takes the EnumMember value and
 * falls back to the member name. The caller assembles the list itself and assigns it to
 * Maintenance.
 */
using LanroLia.Utils;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Localization;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
#pragma warning disable SA1600
    [DataContract]
    public class AvailableDiskActions
    {
        /// <summary>
        /// Has no initializer, so it stays null until a list is assigned.
        /// </summary>
        [DataMember(Name = "maintenance")]
        public List<AvailableAction> Maintenance { get; set; }

        /// <summary>
        /// Action key comes from EnumMember or the name, while the localization key always uses the
        /// enum name.
        /// </summary>
        public static AvailableAction GetAvailableAction(DiskState action, bool availavle, int groupIndex = 0)
        {
            // For example, GetAvailableAction(state, false) gives an entry with Available false
            // and GroupIndex 0.
            return new AvailableAction
            {
                Available = availavle,
                ActionName = action.GetPropertyNameKey(),
                LocalizationKey = TypePropertiesLocalizer.GetLocalizationKey<DiskState>(action.ToString()),
                GroupIndex = groupIndex
            };
        }
    }
#pragma warning restore SA1600
}
