/*
 * Holds the fixed origin-system tag that marks accounts from this provider.
 */
namespace AccountProvider.Windows
{
    public class AccountProviderDescriptor
    {
        public const string OriginSystem = "windows";
    }
}
