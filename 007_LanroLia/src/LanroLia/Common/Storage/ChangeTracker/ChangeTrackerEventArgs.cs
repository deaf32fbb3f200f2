using System;

namespace LanroLia.Common.Storage.ChangeTracker
{
    /// <summary>
    /// Base of the events that tell of an object added to, updated in or removed from a storage.
    /// </summary>
    public class ChangeTrackerEventArgs : EventArgs
    {
    }
}
