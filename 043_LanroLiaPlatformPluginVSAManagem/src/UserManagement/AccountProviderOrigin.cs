/*
 * Origin-system names for accounts: System comes from the account provider, VCenter is a fixed
 * literal.
 */
using AccountProvider.System;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    public static class AccountProviderOrigin
    {
        public static string System => AccountProviderDescriptor.OriginSystem;
        public static string VCenter => "vCenter";
    }
}
