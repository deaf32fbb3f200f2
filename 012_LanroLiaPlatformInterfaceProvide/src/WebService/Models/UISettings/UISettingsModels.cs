using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings
{
    /// <summary>
    /// The user's main UI settings resource (api/v1/ui).
    /// </summary>
    public class UIMainSettingsModel : ModelObject
    {
    }

    /// <summary>
    /// The detailed UI settings resource (api/v1/ui/mainSettings).
    /// </summary>
    public class UiDetailedSettingsModel : ModelObject
    {
    }
}
