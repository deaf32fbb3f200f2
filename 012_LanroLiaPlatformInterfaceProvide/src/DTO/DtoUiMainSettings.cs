/*
 * Holds a user's main UI settings for data-contract serialization. Members are renamed to the
 * short wire names lang, theme, demo_mode and sidebar, while Id keeps its member name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DTO { 

#nullable enable
    [Serializable]
    [DataContract]
    public class DtoUiMainSettings {
        [DataMember] public string? Id { get; set; }
        [DataMember(Name = "lang")] public int Language { get; set; }
        [DataMember(Name = "theme")] public int Theme { get; set; }
        [DataMember(Name = "demo_mode")] public bool DemoMode { get; set; }
        [DataMember(Name = "sidebar")] public IEnumerable<string>? Sidebar { get; set; }        
    }
#nullable restore
}
