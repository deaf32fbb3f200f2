/*
 * Request naming the nodes whose connectivity to fix, with a list that starts empty, and a reply
 * holding a result and messages.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoFixConnectivityData
    {
        public List<string> NodeIds { get; set; } = new List<string>();
    }

    public class DtoFixConnectivityInfo : DtoBase
    {
        public DtoFixConnectivityResult Result { get; set; }
        public List<string> Messages { get; set; }
    }
}
