/*
 * Payload types for the appliance and volume events on the event bus. Appliance events carry the
 * appliance identity. Volume creation, edit and partner-added events carry the virtual disk, while
 * removal events carry only the volume name and its nodes. Several types carry no data, so for
 * them the event key alone tells the handler what happened.
 */
using System;

namespace LanroLia.Storage.Management.EventsBus.EventAdapters
{
    public class ApplianceAddedEventArgs : EventArgs
    {
        public Interfaces.IStorageApplianceIdentity Appliance { get; set; }
    }

    public class ApplianceRemovedEventArgs : EventArgs
    {
        public Interfaces.IStorageApplianceIdentity Appliance { get; set; }
    }

    public class StorageDataUpdateEventArgs : EventArgs
    {
    }

    public class LunChangedEventArgs : EventArgs
    {
        public Storage.VirtualVolume.VirtualDisk Lun { get; set; }
    }

    public class LunCreatedEventArgs : EventArgs
    {
        public Storage.VirtualVolume.VirtualDisk Lun { get; set; }
    }

    public class LunCreationFailedEventArgs : EventArgs
    {
    }

    public class LunCreationStartedEventArgs : EventArgs
    {
    }

    public class LunHaComponentCreatedEventArgs : EventArgs
    {
    }

    public class LunPartnersAddedEventArgs : EventArgs
    {
        public Storage.VirtualVolume.VirtualDisk Lun { get; set; }
    }

    public class LunPartnersRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the name and nodes rather than the disk object, as the removal event below does.
        /// </summary>
        public LunParameters LunParameters { get; set; }
    }

    public class LunRemovedEventArgs : EventArgs
    {
        public LunParameters LunParameters { get; set; }
    }

    public class HaLunComponentRemovedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The volume a removal event is about and the nodes it stood on.
    /// </summary>
    public class LunParameters
    {
        public string VolumeName { get; set; }
        /// <summary>
        /// Starts empty, so handlers can enumerate it without a null check unless someone sets it
        /// to null.
        /// </summary>
        public List<LunNode> Nodes { get; set; } = new List<LunNode>();
    }

    public class LunNode
    {
        public string NodeId { get; set; }
    }
}
