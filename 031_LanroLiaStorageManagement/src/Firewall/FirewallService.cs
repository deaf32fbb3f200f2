using LanroLia.Utils.Linux;
using NLog;

namespace LanroLia.Storage.Management.Firewall
{
    /// <summary>
    /// Host firewall through ufw: TCP ports are allowed and their allow rules deleted again.
    /// </summary>
    internal class FirewallService : IFirewallService
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public void AllowPort(int port) => Ufw($"allow {port}/tcp");

        public void AllowRangePorts(int firstPort, int lastPort) => Ufw($"allow {firstPort}:{lastPort}/tcp");

        public void DeleteRuleThatAllowsPort(int port) => Ufw($"delete allow {port}/tcp");

        private void Ufw(string arguments)
        {
            _logger.Info("ufw " + arguments);
            BashToShellAdapter.ExecuteBashCommandErrorCheck("ufw " + arguments, out int exitCode, out string error, true);
        }
    }
}
