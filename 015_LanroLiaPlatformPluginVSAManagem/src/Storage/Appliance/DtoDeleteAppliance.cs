/*
 * Request to remove an appliance by id, with force and mutual removal flags.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoDeleteAppliance
    {
        /// <summary>
        /// The one-argument form leaves both ForceRemove and MutualRemove false.
        /// </summary>
        public DtoDeleteAppliance(string applianceId)
        {
            ApplianceId = applianceId;
        }

        public DtoDeleteAppliance(string applianceId, bool forceRemove, bool mutualRemove)
        {
            ApplianceId = applianceId;
            ForceRemove = forceRemove;
            MutualRemove = mutualRemove;
        }

        public string ApplianceId { get; set; }
        public bool ForceRemove { get; set; }
        public bool MutualRemove { get; set; }
    }
}
