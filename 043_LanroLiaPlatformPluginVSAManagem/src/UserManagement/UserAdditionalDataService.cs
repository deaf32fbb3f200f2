/*
 * Keeps one additional-data record per user, keyed by user Id, in a concurrent in-memory
 * dictionary loaded from an object provider at construction. Reads come from memory only; each add
 * replaces any record with the same Id and then writes the whole collection back through the
 * provider as an array.
 */
using System.Collections.Concurrent;
using System.Linq;
using global::UserManagement.DTO;
using LanroLia.Common.Storage;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccountManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    public class UserAdditionalDataService : IUserAccountAdditionalDataService
    {
        private ConcurrentDictionary<string, UserAdditionalData> _additionalDataCollection;

        private IObjectProvider<UserAdditionalData[]> _objectProvider;

        public UserAdditionalDataService(IObjectProvider<UserAdditionalData[]> objectProvider)
        {
            _objectProvider = objectProvider;
            _additionalDataCollection = InitData();
        }

        public UserAdditionalData GetAdditionalData(IUserIdentity user)
        {
            UserAdditionalData data;
            // A missing Id leaves data at its default, so callers get null.
            _additionalDataCollection.TryGetValue(GetUserKey(user), out data);

            return data;
        }

        public void AddUserAdditionalData(UserAdditionalData additionalData)
        {
            _additionalDataCollection[GetUserKey(additionalData.UserIdentity)] = additionalData;
            SaveData();
        }

        private ConcurrentDictionary<string, UserAdditionalData> InitData()
        {
            var storageVal = _objectProvider.GetObject();
            if(storageVal != null && storageVal.Any())
            {
                // ToDictionary throws if two stored records share a user Id, so duplicates in
                // storage make construction fail.
                return new ConcurrentDictionary<string, UserAdditionalData>(storageVal.ToDictionary(p => GetUserKey(p.UserIdentity), p => p));
            }
            return new ConcurrentDictionary<string, UserAdditionalData>();
        }

        private void SaveData()
        {
             _objectProvider.SetObject(_additionalDataCollection.Values.ToArray());
        }

        private string GetUserKey(IUserIdentity user) => user.Id;
    }
}
