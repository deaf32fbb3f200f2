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
		// A JSON null yields an empty listing instead of a null reference.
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

		// A device whose child is of type lvm is treated as a physical volume; the search stops
		// descending at that level.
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

		// Takes the text before the first '-' as the group name, e.g. "vg0-data" gives "vg0".
		return name.Split('-').FirstOrDefault() ?? string.Empty;
	}

	private string GetLvName(string name)
	{
		// Unlike GetVgName, a null name throws here; "vg0-data" gives "data", and a name without
		// '-' gives empty.
		var splintedName = name.Split('-');
		if (splintedName.Length > 1)
		{
			return splintedName[1];
		}

		return string.Empty;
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
			// Recursion continues only through non-lvm children, so anything nested under an lvm
			// entry is never listed.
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
