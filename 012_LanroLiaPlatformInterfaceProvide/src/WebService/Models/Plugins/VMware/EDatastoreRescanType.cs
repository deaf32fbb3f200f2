/*
 * Rescan kinds usable as bit flags: VMFS is 1 and AllHBA is 2. All is their sum, 3, which equals
 * VMFS | AllHBA, so All has both flags set.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware {
  [JsonConverter( typeof( StringEnumConverter ) )]
  [DataContract]
  [Flags]
  public enum EDatastoreRescanType {
    [EnumMember( Value = "rescanVMFS" )]
    VMFS = 1,
    [EnumMember( Value = "rescanAllHBA" )]
    AllHBA = 2,
    [EnumMember( Value = "rescanAll" )]
    All = VMFS + AllHBA
  }
}
