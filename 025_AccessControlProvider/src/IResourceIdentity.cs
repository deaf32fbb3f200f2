/*
 * Read-only view identifying one resource by owner, name and command.
 */
namespace AccessControlProvider;

public interface IResourceIdentity
{
    string ResourceOwnerId { get; }
    string ResourceName { get; }
    string CommandName { get; }
}
