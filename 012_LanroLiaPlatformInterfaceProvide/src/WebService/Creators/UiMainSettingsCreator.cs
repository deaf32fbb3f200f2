/*
 * Builds the default UI main settings for one user: language EN, theme HIGHT_CONTRAST_CLASSIC, and
 * the positional flags false, true, true passed to the UIMainSettingsModel constructor.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Creators
{
    public class UiMainSettingsCreator
    {
        private string _userId;

        public UiMainSettingsCreator(string userId)
        {
            _userId = userId;
        }

        public UIMainSettingsModel Create()
        {
            var uIMainSettingsModel = new UIMainSettingsModel(_userId, LanguageType.EN, ThemeType.HIGHT_CONTRAST_CLASSIC, false, true, true);
            return uIMainSettingsModel;
        }
    }
}
