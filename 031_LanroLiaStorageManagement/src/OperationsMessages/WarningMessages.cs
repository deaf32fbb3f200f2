/*
 * An empty internal class in the messages namespace; it declares no constants.
 */
namespace LanroLia.Storage.Management.OperationsMessages
{
    internal class WarningMessages
    {
    }
}
