using System;
using Newtonsoft.Json;
using LanroLia.Common.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccountManagement
{
    /// <summary>
    /// What the plugin keeps about an account beyond its account system: when it was created.
    /// </summary>
    public class UserAdditionalData
    {
        public global::UserManagement.DTO.IUserIdentity UserIdentity { get; }

        public DateTime CreationTime { get; }

        public UserAdditionalData(global::UserManagement.DTO.IUserIdentity userIdentity, DateTime creationTime)
        {
            UserIdentity = userIdentity;
            CreationTime = creationTime;
        }

        [JsonConstructor]
        private UserAdditionalData(global::AccountProvider.Models.UserIdentity userIdentity, DateTime creationTime)
            : this((global::UserManagement.DTO.IUserIdentity)userIdentity, creationTime)
        {
        }
    }

    /// <summary>
    /// The accounts' additional data, kept as one JSON entry in the persist storage.
    /// </summary>
    internal class UserAdditionalDataProvider : Events.DataProvider.DataProviderJson<UserAdditionalData[]>, IObjectProvider<UserAdditionalData[]>
    {
        public UserAdditionalDataProvider(IPersistStorage persistStorage) : base(persistStorage)
        {
        }

        protected override string GetUid() => nameof(UserAdditionalData);
    }
}
