
/*
 * Declares a call that records an event about a new version from package data.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface ILogUpdateServiceProvider
    {
        void CreateEventAboutNewVersion(Packages versionData);
    }
}
