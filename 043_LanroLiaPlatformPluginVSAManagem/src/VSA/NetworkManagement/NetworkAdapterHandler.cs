/*
 * Fills in derived fields on a network adapter DTO through chained handlers. NetworkAdapterHandler
 * sets the role and then passes the same adapter by reference to the handler it wraps, such as a
 * NetworkAdapterManagerHandler, which adds host name and available actions.
 */
using LanroLia.Storage.Management.NetworkManagement;
using System;
using System.Collections.Generic;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
	public class HostnameChangedArgs : EventArgs
	{
		public string Hostname { get; set; } = string.Empty;
	}

	internal class NetworkAdapterManagerHandler : IObjectDataHandler<DtoNetworkAdapter>
	{
		private Func<string> _hostNameGetter;
		private Func<DtoNetworkAdapter,IEnumerable<DtoNetworkAdapterActionType>> _availableActionsGetter;

		public NetworkAdapterManagerHandler(Func<string> hostNameGetter, Func<DtoNetworkAdapter,IEnumerable<DtoNetworkAdapterActionType>> availableActionsGetter)
		{
			_hostNameGetter = hostNameGetter;
			_availableActionsGetter = availableActionsGetter;
		}

		/// <summary>
		/// The host name comes from the getter on every call and is not cached; the actions are
		/// computed from the adapter as passed in.
		/// </summary>
		public void HandleAdditionalProperties(ref DtoNetworkAdapter adapter)
		{
			adapter.HostName = _hostNameGetter.Invoke();
			adapter.AvailableActions = _availableActionsGetter.Invoke(adapter);
		}
	}

	internal class NetworkAdapterHandler : IObjectDataHandler<DtoNetworkAdapter>
	{
		private IObjectDataHandler<DtoNetworkAdapter> _adapterHandler;
		private Func<DtoNetworkAdapter, DtoNetworkAdapterRoleType> _roleGetter;

		public NetworkAdapterHandler(IObjectDataHandler<DtoNetworkAdapter> networkHandler,
			Func<DtoNetworkAdapter, DtoNetworkAdapterRoleType> roleGetter)
		{
			_adapterHandler = networkHandler;
			_roleGetter = roleGetter;
		}

		/// <summary>
		/// The role is set first, so the inner handler, and any action getter it calls, already
		/// sees it on the adapter.
		/// </summary>
		public void HandleAdditionalProperties(ref DtoNetworkAdapter sourceAdapterData)
		{
			sourceAdapterData.Role = _roleGetter.Invoke(sourceAdapterData);

			_adapterHandler.HandleAdditionalProperties(ref sourceAdapterData);
		}
	}
}
