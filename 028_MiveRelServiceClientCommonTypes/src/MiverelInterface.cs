namespace MiveRel.Service.Client.Common.Types
{
    /// <summary>
    /// An interface of a virtual disk on one appliance: the synchronized interface (Type, Ip) with
    /// the port, the partner target it leads to and its state.
    /// </summary>
    public class MiverelInterface : MiverelInterfaces
    {
        public int Port { get; set; }
        public string Target { get; set; }
        public string ApplianceName { get; set; }
        public bool IsDown { get; set; }
    }
}
