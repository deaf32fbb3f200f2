/*
 * Runs the hardened repository's host steps, which are a recursive chown of the repository folder,
 * chmod 700, and ufw rules for one port or a port range, as bash commands with error checking. The
 * adapter wraps each step in a DtoOperationResult. It turns a ShellCommandException into a failed
 * result carrying the step's localized message and the exception message. The port steps have no
 * output, so a successful result carries null.
 */
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration.HostComponent;
using LanroLia.Utils.Linux;

namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration
{
    /// <summary>
    /// Owner and mode of the repository folder (chown/chmod) and the firewall ports (ufw) on this host; a failed
    /// tool throws ShellCommandFailedException.
    /// </summary>
    internal class HardenedRepositoryHostComponent : IHardenedRepositoryHostComponent
    {
        /// <summary>
        /// A trailing colon after the user name makes chown set the group to that user's login
        /// group as well. Single quotes keep a path with spaces as one argument.
        /// </summary>
        public string AssignStoragePoolOwner(string username, string path) => Run($"chown -R {username}: '{path}'");
        /// <summary>
        /// Mode 700 gives the owner full access and gives group and others none.
        /// </summary>
        public string AssignUserPermissions(string path) => Run($"chmod 700 '{path}'");
        public void AllowPort(int port) => Run($"ufw allow {port}/tcp");
        /// <summary>
        /// Uses ufw's range form, for example 2500:3300/tcp for ports 2500 to 3300.
        /// </summary>
        public void AllowRangePorts(int firstPort, int lastPort) => Run($"ufw allow {firstPort}:{lastPort}/tcp");

        /// <summary>
        /// The two out values are discarded, and only the returned value reaches the caller.
        /// </summary>
        private static string Run(string command) => BashToShellAdapter.ExecuteBashCommandErrorCheck(command, out _, out _, true);
    }
}

namespace LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration.HostComponent
{
    /// <summary>
    /// Reports each host step as an operation result, with the step's error message when it fails.
    /// </summary>
    internal class HardenedRepositoryHostComponentAdapter : IHardenedRepositoryHostComponentAdapter
    {
        private readonly IHardenedRepositoryHostComponent _hostComponent;

        public HardenedRepositoryHostComponentAdapter(IHardenedRepositoryHostComponent hostComponent)
        {
            _hostComponent = hostComponent;
        }

        public DtoOperationResult AssignStoragePoolOwner(string username, string path) => Run(() => _hostComponent.AssignStoragePoolOwner(username, path), Error.ERR_MSG_ASSIGN_POOL_OWNER_ERROR);
        public DtoOperationResult AssignUserPermissions(string path) => Run(() => _hostComponent.AssignUserPermissions(path), Error.ERR_MSG_ASSIGN_USER_PERMISSIONS_ERROR);
        /// <summary>
        /// AllowPort returns nothing, so the step lambda supplies null as the result's output.
        /// </summary>
        public DtoOperationResult AllowPort(int port) => Run(() => { _hostComponent.AllowPort(port); return null; }, Error.ERR_MSG_ALLOW_PORT_ERROR);
        public DtoOperationResult AllowRangePorts(int firstPort, int lastPort) =>
            Run(() => { _hostComponent.AllowRangePorts(firstPort, lastPort); return null; }, Error.ERR_MSG_ALLOW_PORTS_RANGE_ERROR);

        /// <summary>
        /// Only ShellCommandException is caught; any other exception propagates to the caller.
        /// </summary>
        private static DtoOperationResult Run(Func<string> step, string errorMessage)
        {
            try
            {
                return new DtoOperationResult(true, step());
            }
            catch (ShellCommandException ex)
            {
                // The failed result carries the localized step message plus the tool's message
                // from the exception.
                return new DtoOperationResult(false, errorMessage, ex.Message);
            }
        }
    }
}
