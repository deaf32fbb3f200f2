/*
 * An event-argument type with no members of its own, so it carries no data.
 */
using System;

namespace LanroLia.Storage.Management.EventsBus.EventAdapters.StorageEvents
{
    public class OrphanedDeviceDetectedArgs : EventArgs
    {
    }
}
