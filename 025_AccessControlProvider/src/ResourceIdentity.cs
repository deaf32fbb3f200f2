/*
 * Immutable IResourceIdentity whose three values are fixed at construction.
 */
namespace AccessControlProvider;

public class ResourceIdentity : IResourceIdentity
{
    /// <summary>
    /// Stores arguments as given, with no null or empty checks; argument order is owner, resource
    /// name, command.
    /// </summary>
    public ResourceIdentity(string resourceOwnerId, string resourceName, string commandName) {
        ResourceOwnerId = resourceOwnerId;
        ResourceName = resourceName;
        CommandName = commandName;
    }
    public string ResourceOwnerId { get; }
    public string ResourceName { get; }
    public string CommandName { get; }
}
