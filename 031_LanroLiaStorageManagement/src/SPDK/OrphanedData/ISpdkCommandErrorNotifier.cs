/*
 * Synchronous events for SPDK version-compatibility failures and device-finalizing failures, the
 * latter carrying DeviceEventArgs.
 */
using System;

namespace LanroLia.Storage.Management.SPDK.OrphanedData
{
	internal interface ISpdkCommandErrorNotifier
	{
		public event Action OnVersionCompatibilityErrorEvent;

		public event Action<LanroLia.Storage.Management.SPDK.Exceptions.DeviceEventArgs> OnDeviceFinalizingErrorEvent;
	}
}
