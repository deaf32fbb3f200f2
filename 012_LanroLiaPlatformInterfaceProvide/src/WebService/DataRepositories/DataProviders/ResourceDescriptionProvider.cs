/*
 * Maps a model type to the REST path of its resource. For some types it inserts or appends the
 * first parameter, such as an id or node. Types are compared for exact equality in a fixed order,
 * and the first match wins. Subclasses don't match their base type, unknown types get an empty
 * string, and only param[0] is ever used.
 */
using System;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.TableViewAdapters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;

public static class ResourceDescriptionProvider
{
    /// <summary>
    /// Generic form that forwards typeof(T), so GetResourceId&lt;AlertModel&gt;() returns
    /// "/api/v1/alerts".
    /// </summary>
    public static string GetResourceId<T>(params object[] param)
    {
        return GetResourceId(typeof(T), param);
    }

    /// <summary>
    /// Example: StorageNode with "n1" gives "/api/v1/storage/nodes/n1", and with no parameters
    /// "/api/v1/storage/nodes". A null resourceType throws a NullReferenceException at the first
    /// comparison.
    /// </summary>
    public static string GetResourceId(Type resourceType, params object[] param)
    {
        var result = "";

        // The two UI paths have no leading slash, unlike the other paths.
        if (EqualsTypes(resourceType, typeof(UIMainSettingsModel)))
        {
            result = "api/v1/ui";

            if(param != null && param.Length > 0)
            {
	            // Interpolation formats param[0] as text. A null element yields "api/v1/ui/".
	            result += $"/{param[0]}";
            }

            return result;
        }

        if(EqualsTypes(resourceType, typeof(UiDetailedSettingsModel)))
        {
            return "api/v1/ui/mainSettings";
        }

        if (EqualsTypes(resourceType, typeof(Task)))
        {
            return "/api/v1/tasks";
        }
        if (EqualsTypes(resourceType, typeof(TaskPlainModel)))
            return "/api/v1/tasks";

        if (EqualsTypes(resourceType, typeof(TaskPlainMainInfo)))
            return "/api/v1/tasks/task_main_info";

        if (EqualsTypes(resourceType, typeof(EventLogsModel)))
        {
            result = "/api/v1/event_logs";

            if (param != null && param.Length > 0)
            {
                result = $"/api/v1/event_logs/{param[0]}";
            }

            return result;
        }

        if (EqualsTypes(resourceType, typeof(EventLogsMainInfo)))
        {
            result = "/api/v1/events/events_main_info";

            if (param != null && param.Length > 0)
            {
                result = $"/api/v1/events/events_main_info/{param[0]}";
            }

            return result;
        }

        if (EqualsTypes(resourceType, typeof(StorageNode)))
        {
            result = "/api/v1/storage/nodes";

            if (param != null && param.Length > 0)
            {
                result += $"/{param[0]}";
            }

            return result;
        }

        if (EqualsTypes(resourceType, typeof(PhysicalDisk)))
        {
            result = "/api/v1/storage/nodes/disks";

            return result;
        }

        if (EqualsTypes(resourceType, typeof(VirtualVolume)))
        {
            result = "/api/v1/storage/nodes/virtual_volumes";

            return result;
        }

        if (EqualsTypes(resourceType, typeof(StoragePool)))
        {
            result = "/api/v1/storage/nodes/pools";

            return result;
        }

        // Here the parameter goes in the middle. Node "n1" gives
        // "/api/v1/storage/nodes/n1/networks", while no parameter gives the flat networks path.
        if (EqualsTypes(resourceType, typeof(RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapter)))
        {
            result = "/api/v1/storage/nodes/networks";
            if(param != null && param.Length > 0)
            {
                result = $"/api/v1/storage/nodes/{param[0]}/networks";
            }
            return result;
        }

        // With an id the path becomes "/api/v1/account/users/{id}"; without one it is the user
        // list path.
        if (EqualsTypes(resourceType, typeof(UserAccessDataTableView)))
        {
            result = "/api/v1/account/users";
            if (param != null && param.Length > 0)
            {
                result = $"/api/v1/account/users/{param[0]}";
            }
            return result;
        }
        
        if(EqualsTypes(resourceType, typeof(StorageVolume)))
            return "/api/v1/storage/nodes/volume";

        if(EqualsTypes(resourceType, typeof(AlertModel)))
            return "/api/v1/alerts";

          if(EqualsTypes(resourceType, typeof(RENVITEC.InterfaceProvider.Rest.Api.Models.Network.RdmaSupportInfo)))
            return "/api/v1/network/adapters/checkRdmaSupport";

        return string.Empty;
    }

    /// <summary>
    /// Compares type identity only, so inheritance or interface compatibility never counts as a
    /// match.
    /// </summary>
    private static bool EqualsTypes(Type sourceType, Type targetType)
    {
        return sourceType.Equals(targetType);
    }
}
