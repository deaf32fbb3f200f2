/*
 * String keys that name dashboard widgets and the dashboard itself. As const fields, their values
 * are compiled into callers, so callers must be rebuilt after a value changes.
 */
namespace LanroLia.Platform.Plugin.VSA.DTO.Widgets;

public static class WidgetConstants
{
    public const string SummaryWidgetName = "summary";
    public const string VirtualDiskAvailabilityWidgetName = "virtualDiskAvailability";
    public const string CpuUsage = "cpuUsage";
    public const string MemoryUsage = "memoryUsage";
    public const string StorageUsage = "storageUsage";
    public const string DashboardName = "dashboard";
    public const string ResourceUsage = "resourceUsage";
}
