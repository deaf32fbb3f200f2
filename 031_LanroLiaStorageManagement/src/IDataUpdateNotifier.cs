/*
 * Exposes an event signalling that a data update has started.
 */
namespace LanroLia.Storage.Management;

internal interface IDataUpdateNotifier
{
    public event Action OnDataUpdateStarted;
}
