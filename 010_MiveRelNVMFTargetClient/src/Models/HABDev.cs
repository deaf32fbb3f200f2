/*
 * An HA device as read from the output of bdev_ha_info.sh. Name has no DataMember, so GetHAInfo
 * sets it from the requested name.
 */
using System.Runtime.Serialization;
using Spdk.Client.Interfaces;

namespace Spdk.Client.Models;

[DataContract]
public class HABDev : IHABDev, IBDev
{
    public string Name { get; set; }

    [DataMember(Name = "header")]
    public string Header { get; set; }
    
    [DataMember(Name = "ha_device")]
    public HaDeviceInfo Info { get; set; }

    public HABDev()
    {
    }

    public HABDev(string name)
    {
        Name = name;
    }
}
