/*
 * Holds the origin-system name that marks users belonging to this provider.
 */
namespace AccountProvider.vCenter
{
    public class AccountProviderDescriptor
    {
        #region Constants 

        public const string OriginSystem = "vCenter";

        #endregion
    }
}
