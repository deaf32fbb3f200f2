/*
 * Binds the generic JSON provider to version data. The record is stored under an identifier that
 * GuidHelper derives from the fixed UID text.
 */
using LanroLia.Common.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;

namespace LanroLia.Platform.Plugin.VSAManagement.Events.DataProvider
{
    internal class VersionDataProviderJson : DataProviderJson<DtoVersionData>
    {
        private const string UID = "VersionData";

        private readonly string GroupUsersDataContainerGuid = global::LanroLia.Utils.GuidHelper.GetGuid(UID).ToString();

        /// <summary>
        /// Passes no converters, so default Newtonsoft.Json handling applies.
        /// </summary>
        public VersionDataProviderJson(IPersistStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Returns the unique identifier of the object.
        /// </summary>
        protected override string GetUid() => GroupUsersDataContainerGuid;
    }
}
