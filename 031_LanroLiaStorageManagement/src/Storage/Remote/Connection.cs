/*
 * Declares an empty class in the partner-node remote storage namespace.
 */
namespace LanroLia.Storage.Management.Storage.Remote
{
    public class Connection
    {
    }
}
