namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// A synchronisation / heartbeat / iSCSI interface of a virtual volume on one appliance.
    /// </summary>
    public class DtoMiverelInterface
    {
        public DtoSyncInterfaceType Type { get; set; }

        public string Ip { get; set; }

        public int Port { get; set; }

        public string Target { get; set; }

        public string ApplianceName { get; set; }

        public bool IsDown { get; set; }
    }
}
