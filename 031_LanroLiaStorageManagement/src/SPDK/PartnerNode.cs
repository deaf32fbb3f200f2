/*
 * Holds an HA partner node's id, synchronization state and channels; the latter two start as new
 * empty objects rather than null.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.SPDK
{
    internal class PartnerNode
    {
        public int HaNodeId { get; set; }
        public SynchronizationState Synchronization { get; set; } = new SynchronizationState();
        public IEnumerable<CommunicationChannel> Channels { get; set; } = new List<CommunicationChannel>();
    }
}
