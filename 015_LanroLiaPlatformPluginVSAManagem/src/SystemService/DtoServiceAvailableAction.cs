/*
 * Pairs an action name, empty by default, with an availability flag.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService
{
    public class DtoServiceAvailableAction
    {
        public string ActionName { get; set; } = string.Empty;
        public bool Available { get; set; }
    }
}
