/*
 * Holds one node's communication setup: its identifier, whether it is a witness node, and its HA
 * channels.
 */
using LanroLia.Storage.Management.Storage.VirtualVolume;

namespace LanroLia.Storage.Management.Storage
{
    internal class NodeCommunicationConfig
    {
        public string NodeId { get; set; } = string.Empty;
        public bool IsWitnessNode { get; set; }

        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
    }
}
