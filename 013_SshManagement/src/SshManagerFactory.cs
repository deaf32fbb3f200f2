namespace SshManagement
{
    /// <summary>
    /// All managers made by one factory share a single configurator.
    /// </summary>
    public class SshManagerFactory
    {
        private ISshConfigurator _sshConfigurator;

        public SshManagerFactory()
        {
            _sshConfigurator = new LinuxSshConfigurator();
        }

        public ISshManager Create() => new SshManager(_sshConfigurator);
    }
}
