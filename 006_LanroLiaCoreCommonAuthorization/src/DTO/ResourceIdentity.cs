/*
 * Identifies one resource by owner id, resource name and command.
 */
namespace LanroLia.Core.Common.Authorization.DTO
{
    public class ResourceIdentity
    {
        public string ResourceOwnerId { get; set; } = null!;
        public string ResourceName { get; set; } = null!;
        public string CommandName { get; set; } = null!;
    }
}
