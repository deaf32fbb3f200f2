/*
 * Per-user data provider for UIMainSettingsModel. It derives its key by appending the user id to
 * the base class key and supplies defaults from UiMainSettingsCreator.
 */
using LanroLia.Common.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Creators;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders
{
    public class UiMainSettingsProvider : DataProviderBase<UIMainSettingsModel>
    {
        private string _userId;

        public UiMainSettingsProvider(string userId)
        {
            _userId = userId;
        }

        protected override string GetUid()
        {
            // For example, a base key K and user id "42" give "K42", so each user gets a separate
            // key.
            return base.GetUid() + _userId;
        }

        protected override UIMainSettingsModel GetDefaultObject()
        {
            return new UiMainSettingsCreator(_userId).Create();
        }
    }
}
