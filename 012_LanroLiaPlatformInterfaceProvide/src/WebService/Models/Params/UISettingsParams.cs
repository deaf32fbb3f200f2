/*
 * Request body for UI language and theme; both are nullable, so a key left out stays null and can
 * be told apart from any set value.
 */
using System;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.UISettings;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class UISettingsParams
  {
    [DataMember(Name = "lang", IsRequired = false)]
    public LanguageType? Language { get; set; }

    [DataMember(Name = "theme", IsRequired = false)]
    public ThemeType? Theme { get; set; }
  }
}
