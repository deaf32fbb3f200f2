/*
 * Extends the notifier with a method that raises the data-update-started event.
 */
namespace LanroLia.Storage.Management;

internal interface IDataUpdateEventMessanger : IDataUpdateNotifier
{
    void RaiseDataUpdateStarted();
}
