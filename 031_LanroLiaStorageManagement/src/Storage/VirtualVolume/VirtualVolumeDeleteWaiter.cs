/*
 * After a virtual disk is deleted on one node, polls the other appliances that held it until none
 * of them still reports its virtual volume ids. Partner appliances are every entry in the disk's
 * appliance list except the initial node, matched against those the appliance provider knows. The
 * poll runs every 10 seconds and ends after 60 seconds. Timeouts and errors are logged rather than
 * thrown, so callers always get a completed task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Storage.Management.Storage.VirtualVolume;

class VirtualVolumeDeleteWaiter : IVirtualVolumeDeleteWaiter
{
	private const int WAITING_FOR_REMOVE_DEVICE_IN_SEC = 60;
	private const int PERIOD_FOR_CHECK_PARTNERS_IN_SEC = 10;

	private readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
	private readonly IApplianceProvider _applianceProvider;

	public VirtualVolumeDeleteWaiter(IApplianceProvider applianceProvider)
	{
		_applianceProvider = applianceProvider;
	}

	public async Task WaitPartnersRemoveLun(string initialNodeId, VirtualDisk disk, ICommandContext context)
	{
		_logger.DebugMethodStarted($"Waiting for partners remove lun '{disk.VolumeName} '");
		try
		{
			// With no appliance list there is nothing to wait for, and the method returns at once.
			if (disk?.Appliances == null || disk.Appliances.Count == 0)
			{
				return;
			}

			// Each partner keeps the virtual disk id it had on its own appliance, so the ids
			// checked later can differ per partner.
			VirtualVolumePartner[] virtualVolumePartners = BuildPartnersInfo(initialNodeId, disk);

			List<IStorageAppliance> storagePartners = GetVirtualVolumePartners(virtualVolumePartners);

			if (storagePartners.Count == 0)
			{
				_logger.Warn($"Virtual volume '{disk.VolumeName}' partners not found.");
				return;
			}

			_logger.Info($"Virtual volume '{disk.VolumeName}', partners info: " +
				$"{string.Join(",", virtualVolumePartners.Select(partner => $"[virtualVolumeId: {partner.VirtualVolumeId}, nodeId: {partner.ApplianceId}]"))}");

			List<string> partnersUniqueVirtualVolumeIds = virtualVolumePartners
				.Where(x=> !string.IsNullOrEmpty(x.VirtualVolumeId))
				.Select(x => x.VirtualVolumeId)
				.ToList();

			if (partnersUniqueVirtualVolumeIds.Count == 0)
			{
				_logger.Warn("Parners virtual volumes is null or empty");
				return;
			}

			await ExpectRemoveLunFromPartners(disk.VolumeName, storagePartners, partnersUniqueVirtualVolumeIds, context);
		}
		finally
		{
			_logger.DebugMethodFinished($"Waiting for partners remove lun ");
		}
	}

	private VirtualVolumePartner[] BuildPartnersInfo(string initialNodeId, VirtualDisk disk)
	{
		return disk?.Appliances
			   ?.Where(x => x.ApplianceId != initialNodeId)
			   ?.Select(x => new VirtualVolumePartner(x.ApplianceId, x.VirtualDiskId))
			   ?.ToArray()
			   ?? Array.Empty<VirtualVolumePartner>();
	}

	private List<IStorageAppliance> GetVirtualVolumePartners(VirtualVolumePartner[] virtualVolumePartners)
	{
		var partners = new List<IStorageAppliance>();

		if (virtualVolumePartners == null)
		{
			return partners;
		}

		IStorageAppliance partner = default;
		foreach (var virtualVolumePartner in virtualVolumePartners)
		{
			// The null-conditional chain yields a nullable bool. If the provider or its dictionary
			// is missing, the result is null, which GetValueOrDefault treats as not found. Unknown
			// appliance ids are dropped.
			var found = _applianceProvider?.StorageAppliances?.TryGetValue(virtualVolumePartner.ApplianceId, out partner);
			if (found.GetValueOrDefault())
			{
				partners.Add(partner);
			}
		}
		return partners;
	}

	private async Task ExpectRemoveLunFromPartners(string volumeName, List<IStorageAppliance> virtualVolumePartners, List<string> partnersUniqueVirtualVolumeIds, ICommandContext context)
	{
		// The 60-second deadline is only observed by the Delay below. GetVirtualVolumes is not
		// given this token, so a slow query can run past the deadline before the cancellation is
		// seen.
		var token = new CancellationTokenSource(TimeSpan.FromSeconds(WAITING_FOR_REMOVE_DEVICE_IN_SEC));
		try
		{
			do
			{
				var stopwatch = Stopwatch.StartNew();
				// All partners are queried in parallel each round. A faulted query makes WhenAll
				// throw into the general catch, which ends the wait.
				var getVirtualVolumeTasks = virtualVolumePartners.Select(x => x.GetVirtualVolumes(context)).ToArray();
				await Task.WhenAll(getVirtualVolumeTasks);
				stopwatch.Stop();
				_logger.Info($"Expect remove lun from partners elapsed: {Math.Round(stopwatch.Elapsed.TotalSeconds, 2)} sec");
				var lostVirtualVolumes = getVirtualVolumeTasks
					.Where(x => x.Result != null)
					.SelectMany(x => x.Result)
					.ToList();

				// The wait succeeds once no returned volume id matches any partner id. For
				// example, with ids ["a","b"] and returned volumes "c" and "b", the volume is
				// still present and another round follows.
				var logicVolumeIsAvailableOnAnyPartner = lostVirtualVolumes
					.Any(x => partnersUniqueVirtualVolumeIds.Any(volumeId => x.Id == volumeId));

				_logger.Info($"Virtual volume '{volumeName}' located on partners: {logicVolumeIsAvailableOnAnyPartner}");
				if (!logicVolumeIsAvailableOnAnyPartner)
				{
					_logger.Info($"Virtual volume '{volumeName}' successfully removed from partners");
					return;
				}

				// If queries take little time, checks run at about 0, 10, 20, 30, 40 and 50
				// seconds. The delay started after the last check is cancelled at 60 seconds and
				// throws OperationCanceledException.
				await Task.Delay(TimeSpan.FromSeconds(PERIOD_FOR_CHECK_PARTNERS_IN_SEC), token.Token);
			} while (!token.IsCancellationRequested);
		}
		catch (OperationCanceledException)
		{
			_logger.Warn($"Virtual volume '{volumeName}' timeout. Lun not removed from partners during {WAITING_FOR_REMOVE_DEVICE_IN_SEC} sec.");
		}
		catch (Exception ex)
		{
			_logger.Error($"Wait for remove '{volumeName}' end with exception: {ex.Message}");
			_logger.Trace(ex.StackTrace);
		}
	}

	/// <summary>
	/// Pairs an appliance id with the id the virtual disk had on that appliance.
	/// </summary>
	private class VirtualVolumePartner
	{
		public string ApplianceId { get; }
		public string VirtualVolumeId { get; }

		public VirtualVolumePartner(string applianceId, string virtualVolumeId)
		{
			ApplianceId = applianceId;
			VirtualVolumeId = virtualVolumeId;
		}
	}
}
