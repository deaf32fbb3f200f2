/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace LanroLia.Storage.Management.Alerts
{
    public interface IAlertsProvider
    {
    }
}
