using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// A device left on a node after its virtual disk is gone.
    /// </summary>
    public class DtoRemoveOrphanedDevice
    {
        public string NodeId { get; set; } = string.Empty;

        public string DeviceId { get; set; } = string.Empty;
    }

    /// <summary>
    /// How an alert can be resolved by the user.
    /// </summary>
    public enum EventResolution
    {
        None,
        RescanDisks,
        RemoveOrphanedDevice
    }

    /// <summary>
    /// A storage alert with the action that resolves it.
    /// </summary>
    public class DtoActionableStorageAlert : DtoStorageAlert
    {
        public EventResolution Resolution { get; set; }
    }

    /// <summary>
    /// Volumes of a node that can hold a partner of a given virtual disk.
    /// </summary>
    public class DtoCompatibleVolumes
    {
        public string NodeId { get; set; } = string.Empty;

        public List<string> VolumesId { get; set; } = new List<string>();
    }

    /// <summary>
    /// The administrator account set by the first-start wizard.
    /// </summary>
    public class DtoAdministrationLoginParams
    {
        public string UserName { get; set; }

        public string NewPassword { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }
    }
}
