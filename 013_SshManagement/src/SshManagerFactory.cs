/*
 * Builds one LinuxSshConfigurator per factory for the given folder. Each Create returns a new
 * SshManager that shares that configurator, so all managers from one factory use the same folder.
 */
namespace SshManagement
{
    public class SshManagerFactory
    {
        public const string DefaultSshConfigFolder = LinuxSshConfigurator.DefaultSshConfigFolder;

        private ISshConfigurator _sshConfigurator;

        /// <param name="sshConfigFolder">SSH config folder (setting; default /etc/ssh).</param>
        public SshManagerFactory(string sshConfigFolder = LinuxSshConfigurator.DefaultSshConfigFolder)
        {
            _sshConfigurator = new LinuxSshConfigurator(sshConfigFolder);
        }

        public ISshManager Create() => new SshManager(_sshConfigurator);
    }
}
