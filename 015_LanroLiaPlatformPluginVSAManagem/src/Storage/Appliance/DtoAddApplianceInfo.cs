/*
 * Result of adding appliances: the IPs that were added and any failure messages; both lists are
 * null until assigned.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoAddApplianceInfo : DtoBase
    {
        public List<string> AddedApplianceIps { get; set; }
        public List<string> FailedMessages { get; set; }
    }
}
