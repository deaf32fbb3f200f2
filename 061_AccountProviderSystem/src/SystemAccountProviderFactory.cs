/*
 * Builds account providers: each Create call returns a new SystemAccountProvider given the host
 * data provider passed at construction.
 */
namespace AccountProvider.System
{
    public class SystemAccountProviderFactory
    {
        private readonly IHostDataProvider _hostDataProvider;

        public SystemAccountProviderFactory(IHostDataProvider hostDataProvider)
        {
            _hostDataProvider = hostDataProvider;
        }

        public IAccountProvider Create() => new SystemAccountProvider(_hostDataProvider);
    }
}
