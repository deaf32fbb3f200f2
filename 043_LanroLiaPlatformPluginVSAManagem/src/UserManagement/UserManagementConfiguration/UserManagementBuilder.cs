/*
 * Builds the whole user-management stack and keeps it in a static slot for later retrieval.
 * CreateInstance joins a system account provider and a vCenter account provider under one accounts
 * controller. It then builds a Linux and a vCenter permissions configurator from configuration
 * readers and user lookup adapters, and hands both to the RBAC provider factory. GetInstance only
 * returns what CreateInstance stored, so CreateInstance must run first. Each further
 * CreateInstance call builds a new stack and replaces the stored one.
 */
using AccountProvider;
using AccountProvider.System;
using AccountProvider.vCenter;
using AccountProvidersManagement;
using Microsoft.Extensions.Configuration;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Factory;
using RoleBasedAccessControlProvider.Helpers;
using RoleBasedAccessControlProvider.Interfaces;
using LanroLia.Common.Storage;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.PermissionConfigProvider;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters;
using System;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    /// <summary>
    /// User management singleton object.
    /// </summary>
    public class UserManagementBuilder
	{
		/// <summary>
		/// Instance of <see cref="UserManagementBuilder"/>
		/// </summary>
		private static UserManagementBuilder _instance;

        /// <summary>
        /// Provides access controll for request parties.
        /// </summary>
        public IRBACProvider AccessControlProvider { get; private set; }
        /// <summary>
        /// Provides management of user accounts.
        /// </summary>
        public AccountsController AccountsController { get; private set; }

		/// <summary>
		/// Collection of account permissions configurators
		/// </summary>
		/// <remarks>Configuration of user permissions </remarks>
        public IReadOnlyCollection<IAccountPermissionsConfigurator> AccountPermissionsConfigurators { get; }

        /// <summary>
        /// Initializes a new user management builder instance.
        /// </summary>
        private UserManagementBuilder(IRBACProvider accessControlProvider, AccountsController accountsController,
			IReadOnlyCollection<IAccountPermissionsConfigurator> accountPermissionsConfigurators)
        {
            AccessControlProvider = accessControlProvider;
            AccountsController = accountsController;
            this.AccountPermissionsConfigurators = accountPermissionsConfigurators;
        }

		/// <summary>
		/// Creates instance of <see cref="UserManagementBuilder"/>
		/// </summary>
        public static UserManagementBuilder CreateInstance(IConfigurationRoot configuration, IPersistStorage persistStorage, IHostDataProvider hostDataProvider)
        {
            // System accounts come from a factory that is fed host data, while vCenter accounts
            // are read from the same configuration.
            var systemProvider = new SystemAccountProviderFactory(hostDataProvider).Create();
            var vCenterProvider = new VCenterAccountProvider(configuration);

            // Both providers sit behind one controller. The Linux configurator below looks users
            // up through this controller, not through the system provider directly.
            var accountsController = new AccountsController(new IAccountProvider[] { systemProvider, vCenterProvider });

            // One validator instance is shared by both configurators, while the group validator
            // goes only to the RBAC factory.
            IActionValidator actionValidator = new BasedAppConfigActionValidator();
            var actionValidatorGroup = new GroupActionValidator();

            // Linux comes first and vCenter second in this list. The same array is given to the
            // RBAC factory and exposed through AccountPermissionsConfigurators.
            var accountPermissionsConfigurators = new IAccountPermissionsConfigurator[]
            {
                new SystemAccountPermissionsConfigurator(
                    new LinuxConfigPermissionsProvider(configuration),
                    new UserDataProviderAdapter(accountsController, "linux"),
                    actionValidator),
                new VCenterAccountPermissionsConfigurator(
                    new VCenterConfigPermissionsProvider(configuration),
                    new VCenterUserDataProviderAdapter(vCenterProvider),
                    actionValidator)
            };

            // The RBAC provider is created from the same configuration, configurators and
            // persistent storage. A later CreateInstance overwrites this field, and callers that
            // already got an instance from GetInstance keep the object they received.
            _instance = new UserManagementBuilder(
                new RbacProviderFactory(configuration, accountPermissionsConfigurators, persistStorage, actionValidatorGroup).Create(), accountsController, accountPermissionsConfigurators);

            return _instance;
        }

		/// <summary>
		/// Return the <see cref="UserManagementBuilder"/> instance.
		/// </summary>
		/// <returns>Instance of <see cref="UserManagementBuilder"/></returns>
		/// <exception cref="Exception">The UserManagementBuilder instance not initialized.</exception>
        public static UserManagementBuilder GetInstance()
        {
            if (_instance == null)
            {
                throw new Exception("The UserManagementBuilder instance not initialized.");
            }

            return _instance;
        }

	}
}
