/*
 * Serializable record of one system service: its id and texts, its run and autostart states, a
 * dependencies string, and the grouped action availabilities of AvailableServiceAction.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

/// <summary>
/// REST form of DtoSystemService.
/// </summary>
[DataContract, Serializable]
public class SystemService
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "title")]
    public string Title { get; set; }

    [DataMember(Name = "description")]
    public string Description { get; set; }

    [DataMember(Name = "status")]
    public SystemServiceStatus Status { get; set; }

    [DataMember(Name = "autostart")]
    public SystemAutostartStatus Autostart { get; set; }

    /// <summary>
    /// Dependencies is one string, not a collection, so clients receive whatever single text the
    /// mapping puts here.
    /// </summary>
    [DataMember(Name = "dependencies")]
    public string Dependencies { get; set; }

    [DataMember(Name = "availableActions")]
    public AvailableServiceAction AvailableActions { get; set; }
}
