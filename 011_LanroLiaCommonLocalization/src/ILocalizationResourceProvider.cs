namespace LanroLia.Common.Localization
{
    /// <summary>
    /// Loads one localization resource file; returns null when it cannot be loaded.
    /// </summary>
    public interface ILocalizationResourceProvider
    {
        LocalizationResourceRaw LoadLocalizationResource(string resourcePath);
    }
}
