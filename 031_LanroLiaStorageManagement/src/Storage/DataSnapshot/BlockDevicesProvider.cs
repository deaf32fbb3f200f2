/*
 * Parses a JSON description of block devices and derives LVM physical volumes and logical volumes
 * from its device tree. Init stores the parsed tree, then makes two separate recursive walks that
 * fill Pvs and Lvs. A physical volume is a device with a direct child of type "lvm". A logical
 * volume is any node of that type. Volume group and logical volume names are split out of the lvm
 * node's name.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils.Extensions;

namespace LanroLia.Storage.Management.Storage.DataSnapshot;

class BlockDevicesProvider
{
	private const string LvmType = "lvm";

	public BlockDevices BlockDevices { get; set; } = new BlockDevices();

	public List<LvDetails> Lvs = new List<LvDetails>();

	public List<PvDetails> Pvs = new List<PvDetails>();

	public void Init(string input)
	{
		// A JSON literal null gives an empty BlockDevices instead of null, so the walks below
		// still have an object to read.
		BlockDevices = JsonConvert.DeserializeObject<BlockDevices>(input) ?? new BlockDevices();
		GetPvs();
		GetLvs();
	}

	private void GetPvs()
	{
		foreach (var device in BlockDevices.Devices)
		{
			FindPvs(device);
		}
	}

	private void FindPvs(BlockDevice blockDevice)
	{
		if (blockDevice.Children.IsNullOrEmpty()) return;

		// Only the first lvm child names the volume group. Once a device matches, its children are
		// not searched for further physical volumes.
		var child = blockDevice.Children.FirstOrDefault(c => c.Type == LvmType);
		if (child != null)
		{
			Pvs.Add(new PvDetails
			{
				PvName = blockDevice.Path,
				VgName = GetVgName(child.Name),
			});
		}
		else
		{
			foreach (var children in blockDevice.Children)
			{
				FindPvs(children);
			}
		}
	}

	private string GetVgName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return string.Empty;
		}

		// Takes the text before the first single '-' as the group name, with doubled hyphens read
		// as one, e.g. "vg0-data" gives "vg0".
		var separator = FindNameSeparator(name);
		var vgName = separator < 0 ? name : name.Substring(0, separator);
		return vgName.Replace("--", "-");
	}

	private string GetLvName(string name)
	{
		// Unlike GetVgName, a null name throws here; "vg0-data" gives "data", and a name without
		// a single '-' gives empty.
		var separator = FindNameSeparator(name);
		if (separator >= 0)
		{
			return name.Substring(separator + 1).Replace("--", "-");
		}

		return string.Empty;
	}

	private static int FindNameSeparator(string name)
	{
		// Doubled hyphens are skipped as escaped ones. For "my--vg-lv" the pair at index 2 and 3
		// is stepped over and 6 is returned, so GetVgName gives "my-vg" and GetLvName gives "lv".
		for (var i = 0; i < name.Length; i++)
		{
			if (name[i] != '-') continue;
			if (i + 1 < name.Length && name[i + 1] == '-')
			{
				i++;
				continue;
			}

			return i;
		}

		return -1;
	}

	private void GetLvs()
	{
		foreach (var device in BlockDevices.Devices)
		{
			FindLvs(device);
		}
	}

	private void FindLvs(BlockDevice blockDevice)
	{
		if (blockDevice.Children.IsNullOrEmpty()) return;

		foreach (var children in blockDevice.Children)
		{
			// An lvm node is recorded and not descended into; only non-lvm nodes are searched
			// further.
			if (children.Type == LvmType)
			{
				Lvs.Add(new LvDetails
				{
					VgName = GetVgName(children.Name),
					LvName = GetLvName(children.Name),
				});
			}
			else
			{
				FindLvs(children);
			}
		}
	}
}
