/*
 * Identifies an access group by its id, which defaults to an empty string.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    public class DtoGroupIdentity
    {        
        /// <summary>
        /// Id группы.
        /// </summary>
        public string GroupId { get; set; } = string.Empty;
    }
}
