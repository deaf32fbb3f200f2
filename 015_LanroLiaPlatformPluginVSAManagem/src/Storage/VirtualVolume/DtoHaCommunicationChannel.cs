namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume
{
    /// <summary>
    /// One HA channel of a node: the network adapter it runs over and its kind.
    /// </summary>
    public class DtoHaCommunicationChannel
    {
        public string NetworkAdapterId { get; set; }

        public DtoHaChannelType Type { get; set; }
    }
}
