/*
 * Holds the parameters for creating a datastore: the plugin UI session, name, id, size in bytes,
 * multipath flag and file-system type. Nodes carries one node and volume id pair per participating
 * node.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Plugin;

public class DatastoreCreateParams
{
    public PluginUISession PluginSession { get; set; }

    public DatastoreCreateNodeParams[] Nodes { get; set; }

    public string Name { get; set; }

    public string Id { get; set; }

    public long SizeInBytes { get; set; }

    public bool IsMPIO { get; set; }

    public EVmfsType FStype { get; set; }
}

public class DatastoreCreateNodeParams
{
    public string NodeId { get; set; }

    public string VolumeId { get; set; }
}
