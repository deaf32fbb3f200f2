/*
 * Maps a model type to the REST route it is served from, for callers that need a resource id for
 * each type. Known types return fixed paths, and some of them append the first extra argument as a
 * sub-path. Any other type falls back to the string form of its GUID, which is not a path.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Appliance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using System;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;

using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders
{
    [Obsolete("Remove after removing OData", false)]
    public static class ModelDescriptionProvider
    {
        /// <summary>
        /// Generic shortcut that passes typeof(T) and the arguments straight to the Type overload.
        /// </summary>
        public static string GetModelId<T>(params object[] param)
        {
            return GetModelId(typeof(T), param);
        }

        /// <summary>
        /// The checks run in order and the first matching type returns. A null resourceType throws
        /// on the first Equals call.
        /// </summary>
        public static string GetModelId(Type resourceType, params object[] param)
        {
            var api = "";

            if (EqualsTypes(resourceType, typeof(UIMainSettingsModel)))
            {
                api = "api/v1/ui";

                // Only param[0] is used and any further arguments are ignored. For example,
                // GetModelId<UIMainSettingsModel>("theme") gives "api/v1/ui/theme", which has no
                // leading slash, unlike the task and event routes.
                if (param != null && param.Length > 0)
                    api = $"{api}/{param[0]}";

                return api;
            }
            if (EqualsTypes(resourceType, typeof(UiDetailedSettingsModel)))
            {
                return "api/v1/ui/mainSettings";
            }


            // Task and TaskPlainModel share one route.
            if (EqualsTypes(resourceType, typeof(Task)))
                return "/api/v1/tasks";

            if (EqualsTypes(resourceType, typeof(TaskPlainModel)))
                return "/api/v1/tasks";

            if (EqualsTypes(resourceType, typeof(TaskPlainMainInfo)))
                return "/api/v1/tasks/task_main_info";

            // For Type objects, == compares the same runtime type that EqualsTypes does, so this
            // branch matches exactly like the others.
            if (resourceType == typeof(EventModel))
            {
                api = "/api/v1/events";

                if (param != null && param.Length > 0)
                    api = $"/api/v1/events/{param[0]}";

                return api;
            }

            if (EqualsTypes(resourceType, typeof(EventLogsModel)))
            {
                api = "/api/v1/event_logs";

                if (param != null && param.Length > 0)
                    api = $"/api/v1/event_logs/{param[0]}";

                return api;
            }

            if (EqualsTypes(resourceType, typeof(EventLogsMainInfo)))
            {
                api = "/api/v1/events/events_main_info";

                if (param != null && param.Length > 0)
                    api = $"/api/v1/events/events_main_info/{param[0]}";

                return api;
            }

            // Unknown types end here, so every call returns some string, even when there is no
            // route for the type.
            return resourceType.GUID.ToString();
        }

        /// <summary>
        /// Matches exact types only, so a subclass of a listed model does not get its base class's
        /// route and falls through to the GUID.
        /// </summary>
        private static bool EqualsTypes(Type sourceType, Type targetType)
        {
            return sourceType.Equals(targetType);
        }
    }
}
