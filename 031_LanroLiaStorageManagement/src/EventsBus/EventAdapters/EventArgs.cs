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
    }

    public class LunCreatedEventArgs : EventArgs
    {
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
    }

    public class LunPartnersRemovedEventArgs : EventArgs
    {
    }

    public class LunRemovedEventArgs : EventArgs
    {
    }

    public class HaLunComponentRemovedEventArgs : EventArgs
    {
    }
}
