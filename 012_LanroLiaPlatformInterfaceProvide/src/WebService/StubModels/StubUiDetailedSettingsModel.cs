/*
 * Pairs a UI language and theme, serialized as lang and theme. The only constructor requires both,
 * and both stay settable afterwards.
 */
using System;
using System.Runtime.Serialization;

using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

[Serializable]
[DataContract]
public class StubUiDetailedSettingsModel : ModelObject
{
    public StubUiDetailedSettingsModel(LanguageType language, ThemeType theme)
    {
        Language = language;
        Theme = theme;
    }

    [DataMember(Name = "lang")]
    public LanguageType Language { get; set; }

    [DataMember(Name = "theme")]
    public ThemeType Theme { get; set; }
}
