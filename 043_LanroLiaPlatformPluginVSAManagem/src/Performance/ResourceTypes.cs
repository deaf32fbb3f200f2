/*
 * String constants naming the nodeusage and overallusage resource kinds.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    public static class ResourceTypes
    {
        public const string NodeUsage = "nodeusage";
        public const string OverallUsage = "overallusage";
    }
}
