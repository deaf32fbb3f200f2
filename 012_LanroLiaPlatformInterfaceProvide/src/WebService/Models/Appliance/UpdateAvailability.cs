/*
 * Update-check model that reports whether a newer appliance version exists, when updates were last
 * checked, any error text, and the current binary, current and available versions, serialised
 * under snake_case names.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance
{
    public class UpdateAvailability : ModelObject
    {
        [DataMember(Name = "is_update_available")]
        public bool IsUpdateAvailable { get; set; }
        [DataMember(Name = "last_checked")]
        public string LastChecked { get; set; }
        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }
        [DataMember(Name = "current_bin_version")]
        public Version CurrentBinVersion { get; set; }
        [DataMember(Name = "current_version")]
        public Version CurrentVersion { get; set; }
        [DataMember(Name = "available_version")]
        public Version AvailableVersion { get; set; }
    }
}
