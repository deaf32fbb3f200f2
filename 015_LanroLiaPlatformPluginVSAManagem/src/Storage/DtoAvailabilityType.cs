/*
 * Storage availability levels with fixed values; Simple is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoAvailabilityType
{
    Simple = 0,
    NotAvailable = 1,
    LimitedAvailability = 2,
    HighlyAvailable = 3,
    Down = 4,
    Unknown = 5
}
