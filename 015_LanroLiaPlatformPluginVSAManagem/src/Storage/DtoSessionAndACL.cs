namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// An initiator session or an access-control entry of a virtual disk on one appliance.
    /// </summary>
    public class DtoSessionAndACL
    {
        public DtoSessionAndACLType Type { get; set; }

        public string Initiator { get; set; }

        public DtoSessionProtocol Protocol { get; set; }

        public DtoSessionStatus Status { get; set; }
    }
}
