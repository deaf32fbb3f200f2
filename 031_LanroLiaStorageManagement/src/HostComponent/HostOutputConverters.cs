/*
 * Parses the text that two host tools print into typed lists. The RAID controller's JSON drive
 * report becomes disks, and the whitespace columns of lsscsi become SCSI devices.
 */
using Newtonsoft.Json.Linq;
using LanroLia.Storage.Management.Types.Host;

namespace LanroLia.Storage.Management.HostComponent
{
    /// <summary>
    /// The drives of the RAID controller from 'perccli64 /call/eall/sall show J'.
    /// </summary>
    internal static class HardwareConfigurationConverter
    {
        public static List<HardwareStorageDisk> ConvertStorageDisks(string perccliJson)
        {
            // A missing Controllers key gives an empty list, and a controller without drive
            // information adds no disks.
            return JObject.Parse(perccliJson)["Controllers"]?.SelectMany(c => c["Response Data"]?["Drive Information"] ?? new JArray())
                .Select(d => new HardwareStorageDisk { Slot = (string)d["EID:Slt"], State = (string)d["State"], Size = (string)d["Size"], Model = (string)d["Model"] })
                .ToList() ?? new List<HardwareStorageDisk>();
        }
    }

    /// <summary>
    /// The lines of 'lsscsi': "[h:c:t:l]  type  vendor  model  rev  device".
    /// </summary>
    internal static class SCSIDeviceConverter
    {
        public static List<SCSIDevice> Convert(string lsscsiOutput)
        {
            // Fields split on runs of spaces, and the model joins every field between the vendor
            // and the last two. So "[0:0:0:0] disk ATA Big Disk 1B6Q /dev/sda" gives Hctl
            // "0:0:0:0", model "Big Disk" and device "/dev/sda".
            return lsscsiOutput.Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length >= 4)
                .Select(f => new SCSIDevice { Hctl = f[0].Trim('[', ']'), Type = f[1], Vendor = f[2], Model = string.Join(" ", f[3..^2]), Device = f[^1] })
                .ToList();
        }
    }
}
