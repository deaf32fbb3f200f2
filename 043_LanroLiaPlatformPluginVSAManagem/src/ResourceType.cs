/*
 * Groups resource type names as string constants; being abstract with no instance members, the
 * class cannot be created directly and serves only to hold these values.
 */
namespace LanroLia.Platform.Plugin.VSAManagement
{
    internal abstract class ResourceType
    {
        public const string Ssh = "ssh";
        public const string Superuser = "superuser";
        public const string Cyleno = "cyleno";
        public const string Network = "network";
        public const string Storage = "storage";
        public const string Account = "account";
        public const string AccountBase = "accountBase";
        public const string System = "system";
        public const string SystemServices = "systemServices";
        public const string Console = "console";
        public const string Security = "security";
    }
}
