/*
 * Reports the host name as the network domain name of the current user, read from
 * Environment.UserDomainName on each call.
 */
using AccountProvider;
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    public class HostDataProvider : IHostDataProvider
    {
        public HostDataProvider()
        {
        }

        public string GetHostName()
        {
            return Environment.UserDomainName;
        }
    }
}
