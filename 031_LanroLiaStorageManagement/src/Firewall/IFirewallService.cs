
/*
 * Allows one port or a range from first to last port, and deletes the rule that allows a single
 * port.
 */
namespace LanroLia.Storage.Management.Firewall
{
    internal interface IFirewallService
    {
        void AllowPort(int port);
        void AllowRangePorts(int firstPort, int lastPort);
        void DeleteRuleThatAllowsPort(int port);
    }

}
