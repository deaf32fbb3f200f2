/*
 * Response contract that gives its UTC start time and converts its content into objects or lists
 * derived from WCTypeBase.
 */
using LanroLia.Storage.Management.Types;


namespace LanroLia.Storage.Management.DTO;

public interface IWCResponse
{
    DateTime StartTimeUtc { get; }

    T ToObject<T>() where T : WCTypeBase, new();

    IList<T> ToListObject<T>() where T : WCTypeBase, new();
}
