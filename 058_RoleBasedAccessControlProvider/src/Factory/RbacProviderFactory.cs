/*
 * Keeps the dependencies handed to it and passes them to every RbacProvider it builds; the factory
 * itself does nothing beyond storing references.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Storage;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.PermissionConfigProvider;

namespace RoleBasedAccessControlProvider.Factory
{
    public class RbacProviderFactory
    {
        private readonly IConfigurationRoot _configuration;
        private readonly IReadOnlyCollection<IAccountPermissionsConfigurator> _configurators;
        private readonly IPersistStorage _persistStorage;
        private readonly IActionValidator _groupActionValidator;

        /// <summary>
        /// The constructor checks no argument for null.
        /// </summary>
        public RbacProviderFactory(IConfigurationRoot configuration, IReadOnlyCollection<IAccountPermissionsConfigurator> configurators,
            IPersistStorage persistStorage, IActionValidator groupActionValidator)
        {
            _configuration = configuration;
            _configurators = configurators;
            _persistStorage = persistStorage;
            _groupActionValidator = groupActionValidator;
        }

        /// <summary>
        /// Each call returns a new provider, but all of them share the same configurators, storage
        /// and validator instances.
        /// </summary>
        public IRBACProvider Create() => new RbacProvider(_configurators, _persistStorage, _groupActionValidator);
    }
}
