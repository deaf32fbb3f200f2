using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Storage.Management.Storage.Remote;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The command context of the service user that the partner service user provider names.
    /// </summary>
    internal class PartnerServiceContextProvider : IPartnerServiceContextProvider
    {
        private readonly IPartnerServiceUserProvider _partnerServiceUserProvider;

        public PartnerServiceContextProvider(IPartnerServiceUserProvider partnerServiceUserProvider)
        {
            _partnerServiceUserProvider = partnerServiceUserProvider;
        }

        public async Task<ICommandContext> GetCommandContextAsync()
            => new ServiceCommandContext(await _partnerServiceUserProvider.GetServiceUserAsync());
    }
}
