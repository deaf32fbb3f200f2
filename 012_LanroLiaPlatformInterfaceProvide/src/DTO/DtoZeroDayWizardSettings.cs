/*
 * Carries two first-run flags, serialized under camelCase names: whether to show the EULA and
 * whether to run the wizard.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DTO { 

#nullable enable
    [Serializable]
    [DataContract]
    public class DtoZeroDayWizardSettings {
        [DataMember(Name = "showEULA")] public bool ShowEULA { get; set; }
        
        [DataMember(Name = "runZeroDayWizard")] public bool RunZeroDayWizard { get; set; }
    }
#nullable restore
}
