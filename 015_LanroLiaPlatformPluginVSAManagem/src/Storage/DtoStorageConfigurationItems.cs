using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Enums;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// A storage pool in an exported appliance configuration.
    /// </summary>
    public class DtoPoolConfiguration
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<DtoDiskConfiguration> Disks { get; set; } = new List<DtoDiskConfiguration>();
    }

    /// <summary>
    /// A storage volume in an exported appliance configuration.
    /// </summary>
    public class DtoVolumeConfiguration
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A user in an exported appliance configuration; PasswordHash is the shadow hash written back on import.
    /// </summary>
    public class DtoUserConfiguration
    {
        public string Name { get; set; }

        public string Password { get; set; }

        public string PasswordHash { get; set; }

        public DtoRoleType Type { get; set; }
    }

    /// <summary>
    /// A partner appliance to join on import.
    /// </summary>
    public class DtoNodeConfiguration
    {
        public string IPaddress { get; set; }

        public string User { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// The role of a network adapter in an exported appliance configuration.
    /// </summary>
    public class DtoAdapterConfiguration
    {
        public string Name { get; set; }

        public DtoNetworkAdapterRoleType Role { get; set; }
    }
}
