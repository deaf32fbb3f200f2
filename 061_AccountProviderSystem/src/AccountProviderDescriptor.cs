/*
 * Names the origin system reported by this host's Linux accounts.
 */
namespace AccountProvider.System
{
    public class AccountProviderDescriptor
    {
        public const string OriginSystem = "linux";
    }
}
