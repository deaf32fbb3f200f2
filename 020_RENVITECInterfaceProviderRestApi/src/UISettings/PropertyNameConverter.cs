/*
 * Maps a member of a type to the UI label key held in its VisibleMember attribute, and defines the
 * NameConverter delegate shape that ConvertPropertyName matches so it can be passed where one is
 * expected.
 */
using System;
using System.Reflection;
using NLog;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings
{
    public delegate string NameConverter(Type type, string propertyName);

    /// <summary>
    /// Converts the name of the property to the keyword that should be localized on the client on UI.
    /// </summary>
    public static class PropertyNameConverter
    {
        /// <summary>
        /// Looks up a public property by exact, case-sensitive member name, then a public field. A
        /// null objType or a name matching no member leaves propInfo null, which falls into the
        /// logged "" result.
        /// </summary>
        public static string ConvertPropertyName(Type objType, string propertyName)
        {
            var propInfo = objType?.GetProperty(propertyName) as System.Reflection.MemberInfo;

            if (propInfo == null)
            {
                propInfo = objType?.GetField(propertyName);
            }
            var key = propInfo?.GetCustomAttribute<VisibleMemberAttribute>();

            if (key == null)
            {
                _logger.Error($"Key for property with name '{propertyName}' wasn't found in '{objType?.Name}'");
                return "";
            }
            // Returns the attribute's Uid, e.g. "IDS_EVENT_SEVERITY" for EventLogsModel's
            // "Severity".
            return key.Uid;
        }

        /// <summary>
        /// One logger shared by all calls, named after this class.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
