/*
 * Runs HA network configuration validation under a service user's identity for callers that hold
 * no command context of their own. Both methods fetch the service user, turn it into a command
 * context, and pass the config plus that context to the injected IHaNetworkValidator. The
 * validator's results are returned unchanged.
 */
using LanroLia.Storage.Management.NetworkManagement.HA;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using LanroLia.Storage.Management.Storage.Remote;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Async contract for validating HA network configs without a caller-supplied context.
    /// </summary>
    internal interface IUnauthorizedHaNetworkValidator
    {
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateNetworkConfigAsync(DtoHaNetworksConfig networksConfig);
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateAnyAvailableNetworkConfig(DtoHaNetworksConfig networksConfig);
    }

    /// <summary>
    /// Класс валидации сетевой HA конфигурации от имени сервисного пользователя. Сделан для слоя авторизации, так как отсутсвует возможность добавить авторизованный контекст в сигнатуру сервиса.
    /// </summary>
    internal class UnauthorizedHaNetworkValidator : IUnauthorizedHaNetworkValidator
    {
        private IHaNetworkValidator _haNetworkValidator;
        private IPartnerServiceUserProvider _partnerServiceUserProvider;

        public UnauthorizedHaNetworkValidator(IHaNetworkValidator haNetworkValidator, IPartnerServiceUserProvider partnerServiceUserProvider)
        {
            _haNetworkValidator = haNetworkValidator;
            _partnerServiceUserProvider = partnerServiceUserProvider;
        }

        /// <summary>
        /// The service user is fetched on every call, so each validation gets a context built from
        /// the provider's current result.
        /// </summary>
        public async Task<IEnumerable<DtoNetworkValidationResult>> ValidateNetworkConfigAsync(DtoHaNetworksConfig networksConfig)
        {
            var serviceUser = await _partnerServiceUserProvider.GetServiceUserAsync();
            return await _haNetworkValidator.ValidateNetworkConfigAsync(networksConfig, serviceUser.CreateCommandContext());
        }

        /// <summary>
        /// Same flow as ValidateNetworkConfigAsync, but delegates to the validator's
        /// any-available-network check.
        /// </summary>
        public async Task<IEnumerable<DtoNetworkValidationResult>> ValidateAnyAvailableNetworkConfig(DtoHaNetworksConfig networksConfig)
        {
            var serviceUser = await _partnerServiceUserProvider.GetServiceUserAsync();
            return await _haNetworkValidator.ValidateAnyAvailableNetworkConfigAsync(networksConfig, serviceUser.CreateCommandContext());
        }
    }
}
